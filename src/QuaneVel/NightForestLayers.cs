/*
 * Builds a two-depth forest backdrop as UI images under a canvas: three ground tiles placed by the
 * constructor, and a row of spruce sprites added later by AddForeground into their own stretched
 * layer. Update then scrolls both against cameraX each frame, with the spruces moving faster than
 * the camera. Update also swaps the middle tile's texture by trail panel and tints everything for
 * dawn or night. Update positions every spruce entry whenever the spruce texture loaded, so
 * AddForeground must have run before it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaneVel
{
    internal sealed class NightForestLayers
    {
        /// <summary>
        /// Tiles are 200 wider than their spacing, so neighbouring tiles overlap by 200.
        /// </summary>
        const float TileWidth = 1200f;
        const float TileStride = 1000f;
        /// <summary>
        /// Spruces move 1.28 units per camera unit; at cameraX 500 the spruce at 91 sits at 91 -
        /// 640 = -549.
        /// </summary>
        const float NearParallax = 1.28f;
        internal bool HasGround { get { return groundArt != null; } }
        /// <summary>
        /// Spruce x positions when cameraX is 0, one per spruce image.
        /// </summary>
        static readonly float[] SprucePositions = {
            -920f, -590f, -230f, 91f, 445f, 826f, 1170f, 1475f, 1792f, 2135f, 2480f
        };
        readonly RawImage[] ground = new RawImage[3];
        readonly RawImage[] spruce = new RawImage[SprucePositions.Length];
        readonly Texture2D groundArt = Resources.Load<Texture2D>("NightCampArt/ForestGround");
        readonly Texture2D spruceArt = Resources.Load<Texture2D>("NightCampArt/ForestSprites");
        readonly Texture2D clearing = Resources.Load<Texture2D>("NightCampArt/ForestClearing");
        readonly Texture2D birch = Resources.Load<Texture2D>("NightCampArt/ForestBirch");

        internal NightForestLayers(RectTransform parent)
        {
            if (!HasGround) return;
            for (int i = 0; i < ground.Length; i++)
            {
                // Tile 0 starts as birch, tile 1 as clearing and tile 2 as the plain ground; any
                // missing texture falls back to the ground art.
                Texture2D texture = i == 1 ? clearing : (i == 0 ? birch : groundArt);
                ground[i] = Picture("Forest ground " + (i + 1), parent, texture ?? groundArt,
                    new Vector2(TileWidth, 675f), true);
                ((ForestPlate)ground[i]).BlendLeft = i > 0;
            }
        }

        internal void AddForeground(RectTransform parent)
        {
            if (spruceArt == null) return;
            var layer = new GameObject("Near spruce parallax", typeof(RectTransform))
                .GetComponent<RectTransform>();
            layer.SetParent(parent, false);
            layer.anchorMin = Vector2.zero;
            layer.anchorMax = Vector2.one;
            layer.offsetMin = layer.offsetMax = Vector2.zero;
            for (int i = 0; i < spruce.Length; i++)
            {
                bool vertical = i % 3 == 1;
                // Heights cycle through 226..321; for i = 5, 115 % 96 = 19 gives 245.
                float height = 226f + ((i * 23) % 96);
                // Every third spruce, starting at index 1, uses the second crop of the sheet.
                Rect crop = vertical ? new Rect(618f, 68f, 305f, 433f) : new Rect(91f, 65f, 398f, 420f);
                spruce[i] = Picture("Near spruce " + (i + 1), layer, spruceArt,
                    new Vector2(height * crop.width / crop.height, height));
                // Converts the pixel crop on a 1536x1024 sheet into UVs, flipping y because crop
                // rows count from the top; crop (91,65,398,420) starts at v = 1 - 485/1024 ≈
                // 0.526.
                spruce[i].uvRect = new Rect(crop.x / 1536f, 1f - (crop.yMax / 1024f),
                    crop.width / 1536f, crop.height / 1024f);
                // Even-indexed spruces are mirrored horizontally.
                if (i % 2 == 0) spruce[i].rectTransform.localScale = new Vector3(-1f, 1f, 1f);
                // Replaces Picture's corner pivot with bottom centre, so mirroring flips in place
                // and taller trees grow upward.
                spruce[i].rectTransform.pivot = new Vector2(0.5f, 0f);
            }
        }

        internal void Update(float cameraX, bool dawn, int trailPanel)
        {
            if (HasGround)
            {
                for (int i = 0; i < ground.Length; i++)
                {
                    if (i == 1)
                    {
                        // Only the middle tile changes: a negative panel shows the clearing;
                        // otherwise panel % 3 cycles birch, ground, clearing (panel 4 gives
                        // ground).
                        Texture2D texture = trailPanel < 0 ? clearing : (trailPanel % 3 == 0 ? birch
                            : (trailPanel % 3 == 1 ? groundArt : clearing));
                        ground[i].texture = texture ?? groundArt;
                    }
                    // Tiles sit at -1000, 0 and 1000 minus cameraX and never wrap around.
                    ground[i].rectTransform.anchoredPosition = new Vector2((i - 1) * TileStride - cameraX, 0f);
                    // Dawn uses a warm near-white tint and night a cooler bluish one.
                    ground[i].color = dawn ? new Color(1f, .96f, .92f) : new Color(.83f, .81f, .96f);
                }
            }
            if (spruceArt == null) return;
            for (int i = 0; i < spruce.Length; i++)
            {
                float x = SprucePositions[i] - cameraX * NearParallax;
                // Rows step down by 17 for i % 3: -105, -122, -139.
                spruce[i].rectTransform.anchoredPosition = new Vector2(x, -105f - (i % 3) * 17f);
            }
        }

        /// <summary>
        /// Anchors and pivot sit at the parent's bottom-left corner, so anchoredPosition is the
        /// picture's corner offset. A plate uses ForestPlate instead of RawImage, and images ignore
        /// raycasts so they don't block pointer input.
        /// </summary>
        static RawImage Picture(string name, RectTransform parent, Texture2D texture, Vector2 size, bool plate = false)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(CanvasRenderer));
            var rect = go.GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
            rect.sizeDelta = size;
            var image = plate ? go.AddComponent<ForestPlate>() : go.AddComponent<RawImage>();
            image.texture = texture;
            image.raycastTarget = false;
            return image;
        }
    }
}
