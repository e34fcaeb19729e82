/*
 * Runs two scenes through Play and checks the text and meshes they build: the night camp's menu
 * labels and drawing layers, then the prototype's prompt and readout before and after a space
 * press. The using declarations dispose each Play when its test ends.
 */
using FireEatsWords;
using QuaneVel;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public sealed class StartTests
    {
        [Fact]
        public void NightCampShowsTitleOverCampAndBuildsItsDrawings()
        {
            using var play = new Play(typeof(NightCamp));
            var texts = play.Texts();
            foreach (string text in new[] { "РАССВЕТ", "Играть", "Настройки", "Лагерь", "Фрагменты карты  3/3", "Забери инструкцию" })
                Assert.Contains(text, texts);
            var layers = play.All<NightCampDrawing>();
            Assert.Contains(layers, d => d.HudOnly);
            Assert.Contains(layers, d => d.FogOnly);
            // Only HUD layers and plain layers with no fog flag or depth part must hold vertices;
            // fog and depth-part layers may stay empty.
            Assert.All(layers.FindAll(d => d.HudOnly || (!d.FogOnly && d.Part == NightCampDrawing.DepthPart.None)),
                d => Assert.True(d.Mesh.currentVertCount > 0));
        }

        [Fact]
        public void CampPrototypeWaitsForSpaceThenCountsDownToDawn()
        {
            using var play = new Play(typeof(CampPrototype));
            Assert.Contains("КОСТЁР ЕСТ СЛОВА", play.Texts());
            Assert.Contains("Кликни, чтобы начать ночь", play.Texts());
            // Each Image must be one four-vertex quad.
            Assert.All(play.All<Image>(), image => Assert.Equal(4, image.Mesh.currentVertCount));
            play.Wait(1);
            Assert.Contains("Тепло 48    ·    Рассвет 82 с", play.Texts());
            play.Press(play.Keys.spaceKey);
            play.Wait(2);
            // Across the press and Wait(2), dawn falls from 82 to 80 and warmth from 48 to 47.
            Assert.Contains("Тепло 47    ·    Рассвет 80 с", play.Texts());
            Assert.Contains("Зажми ЛКМ на записке и поднеси её к огню. На опушке есть ветка.", play.Texts());
        }
    }
}
