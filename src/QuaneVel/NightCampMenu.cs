/*
 * Builds a night-camp themed menu entirely from code: four full-frame pages (title, pause,
 * settings, defeat) are placed under a caller-supplied frame and decorated with two procedurally
 * painted sprites. The host drives it through OpenPause, OpenDefeat, RetryDefeat and Escape, and
 * reads BlocksGame to decide whether gameplay should run. The menu reaches back into the game only
 * through the delegates given to the constructor, which reset a run, pause audio, set mixer
 * levels, swap background music and play a hover sound. Show is the only place that changes the
 * current page and toggles each page's GameObject. Dispose releases the generated sprites and
 * textures.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace QuaneVel
{
    /// <summary>
    /// A plain class, not a component, so the owner must forward input to it and call Dispose
    /// itself.
    /// </summary>
    internal sealed class NightCampMenu
    {
        /// <summary>
        /// Namespaces the four PlayerPrefs keys used here: Master, Ambience, Effects and
        /// Fullscreen.
        /// </summary>
        private const string PreferencePrefix = "QuaneVel.Menu.";
        private static readonly Color Cream = new Color32(255, 234, 205, 255);
        private static readonly Color Amber = new Color32(255, 178, 89, 255);
        private static readonly Color Teal = new Color32(113, 203, 192, 255);
        private static readonly Color Plum = new Color32(42, 30, 55, 255);
        private static readonly Color Edge = new Color32(143, 100, 142, 255);
        private static readonly Color Dark = new Color32(22, 16, 34, 255);
        /// <summary>
        /// Page roots, all 1200x675 at the frame's top-left; sibling order from creation puts
        /// defeat above settings above pause above title.
        /// </summary>
        private readonly RectTransform title, pause, settings, defeat;
        /// <summary>
        /// Assigned in BuildDefeat, so OpenDefeat depends on the constructor having finished.
        /// </summary>
        private Text defeatHeading, defeatMessage;
        private readonly Font displayFont, textFont;
        private readonly Sprite rounded, plank;
        /// <summary>
        /// None of these delegates is null-checked; each is invoked directly.
        /// </summary>
        private readonly System.Action reset, playHover;
        private readonly System.Action<bool> pauseAudio, switchBackgroundAudio;
        /// <summary>
        /// Receives the ambience level and the effects level, each already multiplied by the master
        /// volume.
        /// </summary>
        private readonly System.Action<float, float> mix;
        /// <summary>
        /// settingsReturn remembers the page that opened Settings, so Back and Escape return there
        /// and Show can keep the title behind it.
        /// </summary>
        private ScreenPage current, settingsReturn;
        /// <summary>
        /// Each value is kept in the 0..1 range, matching the default Slider range.
        /// </summary>
        private float master, ambience, effects;
        /// <summary>
        /// True on Title, Pause, Settings and Defeat alike; only the Game page lets play continue.
        /// </summary>
        internal bool BlocksGame => current != ScreenPage.Game;
        /// <summary>
        /// Title is the first member, so it is the default value of current and settingsReturn
        /// before anything is shown.
        /// </summary>
        private enum ScreenPage { Title, Pause, Settings, Game, Defeat }
        /// <summary>
        /// The frame needs a Canvas ancestor, because the raycaster that lets buttons receive
        /// pointer events is added to that Canvas's GameObject.
        /// </summary>
        internal NightCampMenu(RectTransform frame, Font displayFont, Font textFont, System.Action reset, System.Action<bool> pauseAudio, System.Action<float, float> mix, System.Action<bool> switchBackgroundAudio, System.Action playHover)
        {
            this.displayFont = displayFont;
            this.textFont = textFont;
            this.reset = reset;
            this.pauseAudio = pauseAudio;
            this.mix = mix;
            this.switchBackgroundAudio = switchBackgroundAudio;
            this.playHover = playHover;
            // The sprites must exist before the Build methods run, since Fill and Button read
            // rounded and plank.
            rounded = RoundedSprite();
            plank = PaintedPlank();
            Canvas canvas = frame.GetComponentInParent<Canvas>();
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            // An event system using the Input System UI module is created only when none exists,
            // and it is parented under the canvas.
            if (EventSystem.current == null)
            {
                GameObject go = new GameObject("Camp menu input");
                go.transform.SetParent(canvas.transform, false);
                go.AddComponent<EventSystem>();
                go.AddComponent<InputSystemUIInputModule>();
            }
            title = Place(frame, "Main menu", 0f, 0f, 1200f, 675f);
            pause = Place(frame, "Pause menu", 0f, 0f, 1200f, 675f);
            settings = Place(frame, "Settings menu", 0f, 0f, 1200f, 675f);
            defeat = Place(frame, "Defeat screen", 0f, 0f, 1200f, 675f);
            // BuildSettings also loads saved volumes and the fullscreen flag and applies them, so
            // the mixer and screen mode are set during construction.
            BuildTitle();
            BuildPause();
            BuildSettings();
            BuildDefeat();
            // Starting on Title also tells the audio to use the title background track.
            Show(ScreenPage.Title);
        }
        /// <summary>
        /// Frees only the generated textures and sprites; the UI GameObjects stay under the frame.
        /// </summary>
        internal void Dispose()
        {
            Object.Destroy(plank.texture);
            Object.Destroy(plank);
            Object.Destroy(rounded.texture);
            Object.Destroy(rounded);
        }
        /// <summary>
        /// No page check: calling this from any page pauses audio and switches to Pause.
        /// </summary>
        internal void OpenPause()
        {
            pauseAudio(true);
            Show(ScreenPage.Pause);
        }
        internal void OpenDefeat(bool fireWentOut)
        {
            // The text is set before Show so the page never appears with stale wording.
            defeatHeading.text = fireWentOut ? "Огонь погас" : "Карта сгорела";
            defeatMessage.text = fireWentOut ? "Рассвета уже не будет." : "Лес спрятал дорогу домой.";
            Show(ScreenPage.Defeat);
        }
        /// <summary>
        /// Only acts on the Defeat page, so a retry key pressed elsewhere does nothing.
        /// </summary>
        internal void RetryDefeat()
        {
            if (current == ScreenPage.Defeat) StartRun();
        }
        /// <summary>
        /// Settings goes back to its opener, and Pause resumes; Title, Game and Defeat ignore
        /// Escape.
        /// </summary>
        internal void Escape()
        {
            if (current == ScreenPage.Settings) Show(settingsReturn);
            else if (current == ScreenPage.Pause) Resume();
        }
        private void Resume()
        {
            // Audio is unpaused before returning to the Game page.
            pauseAudio(false);
            Show(ScreenPage.Game);
        }
        /// <summary>
        /// Shared by the Play and Retry buttons: the run is reset first, then the game page is
        /// shown.
        /// </summary>
        private void StartRun()
        {
            reset();
            Show(ScreenPage.Game);
        }
        private void Show(ScreenPage page)
        {
            current = page;
            // Example: Title then Settings gives true, so the title art and title music stay under
            // the settings panel; Pause then Settings gives false.
            bool titleVisible = page == ScreenPage.Title || (page == ScreenPage.Settings && settingsReturn == ScreenPage.Title);
            title.gameObject.SetActive(titleVisible);
            // Called on every page change, even when title visibility did not change.
            switchBackgroundAudio(titleVisible);
            pause.gameObject.SetActive(page == ScreenPage.Pause);
            settings.gameObject.SetActive(page == ScreenPage.Settings);
            defeat.gameObject.SetActive(page == ScreenPage.Defeat);
            // Clearing the selection keeps no button from a hidden page selected or highlighted.
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        }
        private void OpenSettings()
        {
            // Captured before Show overwrites current.
            settingsReturn = current;
            Show(ScreenPage.Settings);
        }
        private void BuildTitle()
        {
            Fill(title, "Backdrop", 0f, 0f, 1200f, 675f, Dark);
            // Art is optional: a texture missing from Resources just skips its layer, leaving the
            // dark fill and shade.
            Texture2D illustration = Resources.Load<Texture2D>("NightCampArt/ForestClearing");
            Texture2D atlas = Resources.Load<Texture2D>("NightCampArt/CampSprites");
            if (illustration != null)
                Art(title, "Forest", illustration, 0f, 0f, 1200f, 675f, new Rect(0f, 0f, 1f, 1f));
            Fill(title, "Forest shade", 0f, 0f, 1200f, 675f, new Color(.07f, .035f, .12f, .20f));
            if (atlas != null)
            {
                // Regions are atlas pixels measured from the top; only width is given, and height
                // follows the aspect, e.g. the tent is 377 wide and 377*383/448 ≈ 322 tall.
                Atlas(title, atlas, "Tent", new Rect(46, 67, 448, 383), 790, 130, 377);
                Atlas(title, atlas, "Backpack and duck", new Rect(591, 106, 346, 320), 766, 380, 124);
                Atlas(title, atlas, "Stone ring", new Rect(1055, 171, 435, 240), 891, 398, 237);
                Atlas(title, atlas, "Living flame", new Rect(602, 551, 326, 402), 934, 248, 147);
                Atlas(title, atlas, "Scarf boy", new Rect(72, 551, 368, 416), 594, 290, 182);
            }
            OutlineText(Caption(title, "Game title", "РАССВЕТ", 92, 164, 520, 140, 114, Cream, displayFont, TextAnchor.MiddleLeft));
            // primary marks the default action with brighter button tints.
            Button(title, "Играть", 98, 375, 316, 65, StartRun, true);
            Button(title, "Настройки", 98, 457, 316, 65, OpenSettings);
        }
        private void BuildPause()
        {
            Fill(pause, "Scene dimmer", 0f, 0f, 1200f, 675f, new Color(.06f, .04f, .10f, .72f));
            RectTransform panel = Panel(pause, "Pause panel", 385, 143, 430, 389);
            WoodenHeading(panel, "ПАУЗА", 72, 24, 280);
            Button(panel, "Продолжить", 50, 118, 330, 57, Resume, true);
            Button(panel, "Настройки", 50, 191, 330, 57, OpenSettings);
            // Going to the main menu resets the run before showing Title.
            Button(panel, "В главное меню", 50, 264, 330, 57, () => { reset(); Show(ScreenPage.Title); });
        }
        private void BuildDefeat()
        {
            Fill(defeat, "Night veil", 0f, 0f, 1200f, 675f, new Color(.06f, .035f, .105f, .83f));
            RectTransform panel = Panel(defeat, "Defeat panel", 329, 118, 542, 439);
            Texture2D atlas = Resources.Load<Texture2D>("NightCampArt/CampSprites");
            if (atlas != null)
                Atlas(panel, atlas, "Extinguished campfire", new Rect(1055, 171, 435, 240), 190, 28, 156);
            // Heading and message start empty and are filled by OpenDefeat.
            defeatHeading = Caption(panel, "Defeat heading", "", 20, 124, 496, 66, 53, Cream, displayFont);
            defeatMessage = Caption(panel, "Defeat message", "", 28, 198, 480, 38, 22, new Color32(217, 190, 210, 255), textFont);
            Button(panel, "Попробовать снова", 110, 267, 316, 56, StartRun, true);
            Button(panel, "В главное меню", 110, 337, 316, 54, () => { reset(); Show(ScreenPage.Title); });
        }
        private void BuildSettings()
        {
            Fill(settings, "Scene dimmer", 0f, 0f, 1200f, 675f, new Color(.06f, .04f, .10f, .78f));
            RectTransform panel = Panel(settings, "Settings panel", 343, 111, 514, 453);
            Caption(panel, "Heading", "Настройки", 36, 23, 436, 58, 49, Cream, displayFont);
            // Decorative lines do not take raycasts, so they never block clicks.
            Fill(panel, "Heading rule", 38, 91, 432, 1, new Color32(114, 77, 112, 255)).raycastTarget = false;
            Fill(panel, "Heading accent", 221, 90, 66, 3, Amber, true).raycastTarget = false;
            // Saved volumes are clamped to 0..1, and a missing key defaults to full volume.
            master = Mathf.Clamp01(PlayerPrefs.GetFloat(PreferencePrefix + "Master", 1f));
            ambience = Mathf.Clamp01(PlayerPrefs.GetFloat(PreferencePrefix + "Ambience", 1f));
            effects = Mathf.Clamp01(PlayerPrefs.GetFloat(PreferencePrefix + "Effects", 1f));
            // Each slider callback stores its field, then SaveVolume writes it and re-applies the
            // mix.
            VolumeSlider(panel, "Общая громкость", 110, master, v => { master = v; SaveVolume("Master", v); });
            VolumeSlider(panel, "Фон", 174, ambience, v => { ambience = v; SaveVolume("Ambience", v); });
            VolumeSlider(panel, "Эффекты", 238, effects, v => { effects = v; SaveVolume("Effects", v); });
            // Pushes the loaded levels to the mixer before any slider has moved.
            ApplyVolume();
            // A saved fullscreen choice wins and is applied; with no saved key, the current screen
            // mode is shown and left untouched.
            bool fullScreen = PlayerPrefs.HasKey(PreferencePrefix + "Fullscreen") ? PlayerPrefs.GetInt(PreferencePrefix + "Fullscreen") == 1 : Screen.fullScreen;
            if (PlayerPrefs.HasKey(PreferencePrefix + "Fullscreen")) Screen.fullScreen = fullScreen;
            Fill(panel, "Lower separator", 38, 290, 432, 1, new Color32(114, 77, 112, 255)).raycastTarget = false;
            RectTransform row = Place(panel, "Fullscreen option", 38, 303, 432, 46);
            // A fully transparent Image still receives raycasts, so the whole row acts as the
            // toggle's hit area.
            Fill(row, "Hit area", 0, 0, 432, 46, Color.clear);
            Image switchBox = Fill(row, "Switch border", 362, 10, 68, 26, Edge, true);
            Image switchBack = Fill(row, "Switch channel", 364, 12, 64, 22, Dark, true);
            Image thumb = Fill(row, "Switch thumb", 368, 14, 18, 18, Cream, true);
            Caption(row, "Label", "Полный экран", 0, 0, 210, 46, 21, Cream, textFont, TextAnchor.MiddleLeft);
            Text state = Caption(row, "State", "", 273, 0, 73, 46, 17, Cream, textFont, TextAnchor.MiddleRight);
            // The Toggle has no checkmark graphic; Draw paints its state by hand, and switchBox
            // only takes the hover and press tints.
            Toggle toggle = row.gameObject.AddComponent<Toggle>();
            toggle.targetGraphic = switchBox;
            EventTrigger trigger = row.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry rowHover = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            // The hover sound plays only while the toggle is interactable.
            rowHover.callback.AddListener(_ => { if (toggle.IsInteractable()) playHover(); });
            trigger.triggers.Add(rowHover);
            // The thumb slides between x 368 (off) and 406 (on) inside the channel that spans 364
            // to 428; its y is -14 because Place measures y downwards.
            void Draw(bool enabled)
            {
                state.text = enabled ? "Вкл." : "Выкл.";
                state.color = enabled ? Amber : (Color)new Color32(206, 181, 204, 255);
                switchBack.color = enabled ? (Color)new Color32(117, 74, 62, 255) : Dark;
                thumb.color = enabled ? Amber : Cream;
                thumb.rectTransform.anchoredPosition = new Vector2(enabled ? 406 : 368, -14);
            }
            // Setting the value without notify keeps the initial sync from saving or changing the
            // screen mode.
            toggle.SetIsOnWithoutNotify(fullScreen);
            Draw(fullScreen);
            // Every change redraws the switch, applies fullscreen, and saves the choice straight
            // away.
            toggle.onValueChanged.AddListener(value =>
            {
                Draw(value);
                Screen.fullScreen = value;
                PlayerPrefs.SetInt(PreferencePrefix + "Fullscreen", value ? 1 : 0);
                PlayerPrefs.Save();
            });
            // Back returns to whichever page opened Settings.
            Button(panel, "Назад", 139, 373, 236, 52, () => Show(settingsReturn));
        }
        /// <summary>
        /// Lays out a label on the left, a percentage on the right, and a slider row between them,
        /// offset 6 px down from y.
        /// </summary>
        private void VolumeSlider(RectTransform panel, string label, int y, float value, System.Action<float> apply)
        {
            Caption(panel, label + " label", label, 38, y, 180, 40, 20, Cream, textFont, TextAnchor.MiddleLeft);
            Text percent = Caption(panel, label + " value", "", 418, y, 52, 40, 17, Cream, textFont, TextAnchor.MiddleRight);
            RectTransform row = Place(panel, label, 235, y + 6, 172, 28);
            Fill(row, "Hit area", 0, 0, 172, 28, Color.clear);
            Fill(row, "Track rim", -3, 8, 178, 12, new Color32(103, 71, 101, 255), true).raycastTarget = false;
            Fill(row, "Track", -1, 10, 174, 8, Dark, true).raycastTarget = false;
            // The Slider drives the fill and handle anchors: horizontally from the value, and
            // vertically from 0 to 1 of the 28 px row, so the height is 28 plus sizeDelta.y.
            Image fill = Fill(row, "Fill", 0, 0, 0, 0, new Color32(210, 128, 76, 255), true);
            fill.raycastTarget = false;
            fill.rectTransform.pivot = new Vector2(0f, .5f);
            // 28 - 22 gives a 6 px tall fill bar.
            fill.rectTransform.sizeDelta = new Vector2(0f, -22f);
            fill.rectTransform.anchoredPosition = Vector2.zero;
            Image handle = Fill(row, "Handle", 0, 0, 17, 17, Color.white, true);
            handle.rectTransform.pivot = new Vector2(.5f, .5f);
            // 28 - 11 gives a 17 px tall handle, matching its 17 px width.
            handle.rectTransform.sizeDelta = new Vector2(17f, -11f);
            handle.rectTransform.anchoredPosition = Vector2.zero;
            Fill(handle.rectTransform, "Highlight", 4, 3, 8, 4, Cream, true).raycastTarget = false;
            Slider slider = row.gameObject.AddComponent<Slider>();
            slider.targetGraphic = handle;
            ColorBlock colors = slider.colors;
            colors.normalColor = Amber;
            colors.highlightedColor = Cream;
            colors.selectedColor = Cream;
            colors.pressedColor = new Color32(224, 128, 74, 255);
            colors.fadeDuration = .09f;
            slider.colors = colors;
            slider.fillRect = fill.rectTransform;
            slider.handleRect = handle.rectTransform;
            // Set without notify so the loaded value is not saved back or re-applied a second
            // time.
            slider.SetValueWithoutNotify(value);
            void Draw(float currentValue)
            {
                // Example: 0.456 rounds to 46, shown as "46%".
                percent.text = Mathf.RoundToInt(currentValue * 100f) + "%";
                // The fill is hidden when the value is exactly 0.
                fill.enabled = currentValue > 0f;
            }
            Draw(value);
            slider.onValueChanged.AddListener(next => { Draw(next); apply(next); });
        }
        private void SaveVolume(string key, float value)
        {
            // Written and flushed on every slider change, so the last value survives a crash.
            PlayerPrefs.SetFloat(PreferencePrefix + key, value);
            PlayerPrefs.Save();
            ApplyVolume();
        }
        /// <summary>
        /// Example: master 0.5, ambience 0.8 and effects 1 send 0.4 and 0.5.
        /// </summary>
        private void ApplyVolume() => mix(master * ambience, master * effects);
        /// <summary>
        /// Draws a shadow offset by (5,7) and an edge, then returns an inner rect inset 3 px, so
        /// children are placed relative to the panel's surface.
        /// </summary>
        private RectTransform Panel(RectTransform parent, string name, float x, float y, float w, float h)
        {
            Fill(parent, name + " shadow", x + 5, y + 7, w, h, Dark, true);
            Fill(parent, name + " edge", x, y, w, h, Edge, true);
            RectTransform inner = Place(parent, name, x + 3, y + 3, w - 6, h - 6);
            Fill(inner, "Panel surface", 0, 0, w - 6, h - 6, Plum, true);
            return inner;
        }
        private void WoodenHeading(RectTransform parent, string titleText, float x, float y, float width)
        {
            // The plank sprite is stretched to the full plate size with a white tint, so its
            // painted colours show unchanged.
            Image plate = Fill(parent, "Wooden heading", x, y, width, 70, Color.white);
            plate.sprite = plank;
            plate.raycastTarget = false;
            OutlineText(Caption(plate.rectTransform, "Heading", titleText, 20, 0, width - 40, 70, 43, Cream, displayFont));
        }
        /// <summary>
        /// A transparent plate takes the clicks and carries the CampMenuButton; the painted face is
        /// a child that is handed to that button as Surface.
        /// </summary>
        private void Button(RectTransform parent, string label, float x, float y, float w, float h, System.Action action, bool primary = false)
        {
            Fill(parent, label + " shadow", x + 2, y + 6, w, h, Dark, true).raycastTarget = false;
            Image plate = Fill(parent, label, x, y, w, h, Color.clear);
            RectTransform surface = Place(plate.rectTransform, "Moving face", 0, 0, w, h);
            // A centred anchor and pivot with a zero position put the face exactly over the plate.
            surface.anchorMax = surface.anchorMin = surface.pivot = Vector2.one * .5f;
            surface.anchoredPosition = Vector2.zero;
            Image painted = Fill(surface, "Surface", 0, 0, w, h, Color.white);
            painted.sprite = plank;
            painted.raycastTarget = false;
            CampMenuButton button = plate.gameObject.AddComponent<CampMenuButton>();
            button.Surface = surface;
            button.HoverSound = playHover;
            // Tints go to the painted plank, not to the invisible plate.
            button.targetGraphic = painted;
            ColorBlock colors = button.colors;
            colors.normalColor = primary ? Color.white : (Color)new Color32(202, 185, 198, 255);
            colors.highlightedColor = primary ? new Color32(255, 233, 182, 255) : new Color32(255, 223, 202, 255);
            colors.selectedColor = colors.highlightedColor;
            colors.pressedColor = primary ? new Color32(218, 168, 127, 255) : new Color32(170, 145, 160, 255);
            colors.fadeDuration = .09f;
            button.colors = colors;
            // The action is wrapped in a lambda because onClick takes a UnityAction, not a
            // System.Action.
            button.onClick.AddListener(() => action());
            OutlineText(Caption(surface, "Label", label, 12, 0, w - 24, h, 24, Cream, textFont));
        }
        /// <summary>
        /// Text never takes raycasts, so labels never swallow clicks meant for the buttons under
        /// them.
        /// </summary>
        private Text Caption(RectTransform parent, string name, string value, float x, float y, float w, float h, int size, Color color, Font font, TextAnchor alignment = TextAnchor.MiddleCenter)
        {
            Text text = Place(parent, name, x, y, w, h).gameObject.AddComponent<Text>();
            text.font = font;
            text.fontSize = size;
            text.alignment = alignment;
            text.color = color;
            text.text = value;
            text.raycastTarget = false;
            return text;
        }
        private static void OutlineText(Text titleText)
        {
            Outline outline = titleText.gameObject.AddComponent<Outline>();
            outline.effectColor = Dark;
            outline.effectDistance = new Vector2(2, -2);
        }
        /// <summary>
        /// With corners set, the rounded sprite is drawn sliced, so its 16 px corners keep their
        /// shape at any size.
        /// </summary>
        private Image Fill(RectTransform parent, string name, float x, float y, float w, float h, Color color, bool corners = false)
        {
            Image image = Place(parent, name, x, y, w, h).gameObject.AddComponent<Image>();
            image.color = color;
            if (corners)
            {
                image.sprite = rounded;
                image.type = Image.Type.Sliced;
            }
            return image;
        }
        /// <summary>
        /// Converts a top-origin pixel region into normalized UV coordinates; y is flipped because
        /// texture UVs start at the bottom, e.g. the tent's v origin is 1 - (67+383)/atlas height.
        /// </summary>
        private static void Atlas(RectTransform parent, Texture2D atlas, string name, Rect region, float x, float y, float width)
        {
            Art(parent, name, atlas, x, y, width, width * region.height / region.width,
                new Rect(region.x / atlas.width, 1f - region.yMax / atlas.height, region.width / atlas.width, region.height / atlas.height));
        }
        private static void Art(RectTransform parent, string name, Texture2D texture, float x, float y, float width, float height, Rect uv)
        {
            RawImage image = Place(parent, name, x, y, width, height).gameObject.AddComponent<RawImage>();
            image.texture = texture;
            image.uvRect = uv;
            image.raycastTarget = false;
        }
        /// <summary>
        /// Anchor and pivot are both at the parent's top-left, and y grows downwards, so (x, y)
        /// becomes anchoredPosition (x, -y).
        /// </summary>
        private static RectTransform Place(RectTransform parent, string name, float x, float y, float w, float h)
        {
            RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.pivot = new Vector2(0, 1);
            rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            rect.anchoredPosition = new Vector2(x, -y);
            rect.sizeDelta = new Vector2(w, h);
            return rect;
        }
        private static Sprite PaintedPlank()
        {
            // Paints a 384x92 plank: edge is a distance to a wavy outline, and pixels more than
            // 0.5 outside that outline are skipped and stay fully transparent.
            Texture2D texture = new Texture2D(384, 92, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            Color32[] pixels = new Color32[384 * 92];
            Color32 darkWood = new Color32(51, 26, 34, 255);
            Color32 warmWood = new Color32(184, 104, 65, 255);
            Color32 lowerWood = new Color32(92, 44, 42, 255);
            for (int py = 0; py < 92; py++)
            {
                for (int px = 0; px < 384; px++)
                {
                    float pixelX = px / 383f;
                    // sag makes the top and bottom edges wobble; endRound tapers the ends away
                    // from the middle row, 46.
                    float sag = Mathf.Sin(px * .065f) * 1.8f + Mathf.Sin(px * .21f) * .65f;
                    float endRound = Mathf.Min(px, 383 - px) - Mathf.Abs(py - 46f) * .16f;
                    float top = py - 5f - sag;
                    float bottom = 86f - py + sag * .65f;
                    float edge = Mathf.Min(endRound, Mathf.Min(top, bottom));
                    if (edge < -.5f) continue;
                    float plankLine = Mathf.Sin(py * 1.13f + Mathf.Sin(px * .023f + py * .12f) * 2.1f);
                    float grain = Mathf.PerlinNoise(px * .09f, py * .25f);
                    // The knot is centred 81% across and at row 53, with its rings fading out by a
                    // distance of 23.
                    float dx = (pixelX - .81f) * 160f;
                    float dy = (py - 53f) * 1.30f;
                    float knotDistance = Mathf.Sqrt(dx * dx + dy * dy);
                    float knot = Mathf.Sin(knotDistance * 1.4f) * Mathf.Clamp01(1f - knotDistance / 23f);
                    float value = plankLine * 5f + grain * 13f + knot * 11f;
                    // value stays roughly between -16 and 29, so these byte casts do not wrap.
                    Color32 baseColor = new Color32((byte)(121 + value), (byte)(58 + value), (byte)(48 + value * .7f), 255);
                    // Bands are coloured by priority: a dark 3.5 px rim, a darker strip near the
                    // top, and a warm strip near the bottom or the ends.
                    if (edge < 3.5f) baseColor = darkWood;
                    else if (top < 8f) baseColor = lowerWood;
                    else if (bottom < 6f || endRound < 6f) baseColor = warmWood;
                    // Two nail holes of radius 5 sit at x 24 and 359 on row 46; the inner part of
                    // the lower half is warm, and the rest is dark.
                    float holeDx = Mathf.Min(Mathf.Abs(px - 24), Mathf.Abs(px - 359));
                    float holeDy = Mathf.Abs(py - 46);
                    float holeDistance = Mathf.Sqrt(holeDx * holeDx + holeDy * holeDy);
                    if (holeDistance < 5f) baseColor = holeDistance < 3.1f && py > 45 ? warmWood : darkWood;
                    // Alpha ramps over one pixel for antialiasing, e.g. edge 0 gives 128, and edge
                    // 0.5 or more gives 255.
                    baseColor.a = (byte)Mathf.RoundToInt(Mathf.Clamp01(edge + .5f) * 255f);
                    pixels[py * 384 + px] = baseColor;
                }
            }
            texture.SetPixels32(pixels);
            // Making the texture non-readable frees its CPU-side copy once it has been uploaded.
            texture.Apply(false, true);
            return Sprite.Create(texture, new Rect(0, 0, 384, 92), Vector2.one * .5f);
        }
        /// <summary>
        /// Builds a 48 px white square with 16 px rounded corners: dx and dy measure how far a
        /// pixel lies beyond the central 8 px half-extent, and alpha fades at a distance of about
        /// 16.
        /// </summary>
        private static Sprite RoundedSprite()
        {
            const int size = 48;
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;
            Color32[] pixels = new Color32[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float dx = Mathf.Max(0, Mathf.Abs(x + .5f - size * .5f) - (size * .5f - 16));
                    float dy = Mathf.Max(0, Mathf.Abs(y + .5f - size * .5f) - (size * .5f - 16));
                    // Example: the centre has distance 0, giving alpha 1; corner pixel (0,0) has
                    // dx = dy = 15.5, a distance of about 21.9, giving alpha 0.
                    float alpha = Mathf.Clamp01(16.5f - Mathf.Sqrt(dx * dx + dy * dy));
                    pixels[y * size + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }
            texture.SetPixels32(pixels);
            texture.Apply(false, true);
            // A 16 px border on every side lets Image.Type.Sliced stretch only the middle of the
            // sprite.
            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(.5f, .5f), 100f, 0, SpriteMeshType.FullRect, Vector4.one * 16f);
        }
    }
}
