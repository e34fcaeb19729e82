using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts a game as the example does and plays it: keys, mouse, frames at 60 per second, and the texts on screen.</summary>
    internal sealed class Play : IDisposable
    {
        internal readonly Keyboard Keys = Keyboard.current = new Keyboard();
        internal readonly Mouse Mouse = Mouse.current = new Mouse();
        internal readonly GameObject Root;
        private readonly string prefs;

        internal Play(Type game, string preferences = null)
        {
            prefs = preferences ?? Path.GetTempFileName();
            if (preferences == null) File.Delete(prefs);
            PlayerPrefs.UseFile(prefs);
            Mouse.position.Set(new Vector2(640, 360));
            Root = new GameObject(game.Name, game);
            Frames(1);
        }

        public void Dispose() { UnityEngine.Object.Destroy(Root); EngineLoop.RunFrame(0); }

        internal void Frames(int count) { for (int i = 0; i < count; i++) EngineLoop.RunFrame(1f / 60); }
        internal void Wait(float seconds) => Frames(Mathf.RoundToInt(seconds * 60));
        internal void Press(ButtonControl key) { key.Set(true); Frames(1); key.Set(false); }
        internal void Hold(float seconds, params ButtonControl[] keys)
        {
            foreach (var key in keys) key.Set(true);
            Wait(seconds);
            foreach (var key in keys) key.Set(false);
        }
        internal void Click(float x, float y) { Down(x, y); Up(); }
        internal void Down(float x, float y) { Mouse.position.Set(new Vector2(x, y)); Mouse.leftButton.Set(true); Frames(1); }
        internal void Move(float x, float y) { Mouse.position.Set(new Vector2(x, y)); Frames(1); }
        internal void Up() { Mouse.leftButton.Set(false); Frames(1); }

        /// <summary>NightCamp's 1200 × 675 frame fills the screen at 16/15: clicks at frame pixels from its top-left corner.</summary>
        internal void ClickFrame(float x, float y) => Click(x * 16 / 15, 720 - y * 16 / 15);
        internal void DownFrame(float x, float y) => Down(x * 16 / 15, 720 - y * 16 / 15);
        internal void MoveFrame(float x, float y) => Move(x * 16 / 15, 720 - y * 16 / 15);

        /// <summary>Every visible, non-empty text in hierarchy order, as the example's show prints them.</summary>
        internal List<string> Texts()
        {
            var texts = new List<string>();
            foreach (Text text in All<Text>()) if (text.enabled && !string.IsNullOrEmpty(text.text)) texts.Add(text.text);
            return texts;
        }

        internal T Named<T>(string name) where T : Component => All<T>().Find(c => c.gameObject.name == name);

        /// <summary>The components of type T on active objects under the game, in hierarchy order.</summary>
        internal List<T> All<T>() where T : class
        {
            var found = new List<T>();
            void Walk(Transform item)
            {
                if (!item.gameObject.activeSelf) return;
                if (item.GetComponent<T>() is { } component) found.Add(component);
                foreach (Transform child in item) Walk(child);
            }
            Walk(Root.transform);
            return found;
        }
    }
}
