/*
 * Describes a rounded box look and bakes it into small textures. The fill is a one-pixel texture.
 * For each requested radius there is a corner and two edge strips, and each of their pixels comes
 * from GetRadialColor by its distance to the curve center. Edge sets are cached per radius in
 * SpriteSets and the fill in mainSprite, so both keep the colors and widths in effect when first
 * built. Draw picks a fill color by state and hands the drawing to FGUI. The finalizer queues
 * texture releases, and the next GetMainSprite call on any style drains them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Forge
{
    public class FGUIStyle
    {
        /// <summary>
        /// Corner and edge textures baked for one radius; Destroy frees all three.
        /// </summary>
        public struct BorderSpriteSet
        {
            public Texture corner;
            public Texture left;
            public Texture top;

            public BorderSpriteSet(FGUIStyle style, int radius)
            {
                var sides = style.RenderSides(radius);
                corner = style.RenderCorner(radius);
                left = sides.Item1;
                top = sides.Item2;
            }

            public void Destroy()
            {
                UnityEngine.Object.Destroy(corner);
                UnityEngine.Object.Destroy(left);
                UnityEngine.Object.Destroy(top);
            }
        }

        public int BorderRadius { get; set; } = 8;
        public int BorderWidth { get; set; } = 1;
        public bool IsSmooth { get; set; }

        public Color BorderColor { get; set; } = Color.red;
        public Color MainColor { get; set; } = Color.white;
        public Color HoverColor { get; set; } = Color.white;
        public Color ActiveColor { get; set; } = Color.white;

        /// <summary>
        /// Baked edge sets keyed by radius; GetSprites adds entries and nothing removes them.
        /// </summary>
        private Dictionary<int, BorderSpriteSet> SpriteSets;

        private Texture mainSprite;

        public FGUIStyle()
        {
            SpriteSets = new Dictionary<int, BorderSpriteSet>();
        }

        /// <summary>
        /// Releases of collected styles' textures. The finalizer thread may not destroy Unity objects,
        /// so it leaves them here for the main thread, which runs them in its next GetMainSprite.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentQueue<Action> Released = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        ~FGUIStyle()
        {
            // Copied into a local so the queued action destroys the texture held at finalization.
            var sprite = mainSprite;
            Released.Enqueue(() => UnityEngine.Object.Destroy(sprite));
            foreach (var spriteSet in SpriteSets.Values)
            {
                Released.Enqueue(spriteSet.Destroy);
            }
        }

        /// <summary>
        /// Clamp wrap keeps stretched textures from sampling the opposite edge at their borders.
        /// </summary>
        private Texture2D CreateTexture(int w, int h)
        {
            var tex = new Texture2D(w, h);
            tex.wrapMode = TextureWrapMode.Clamp;
            return tex;
        }

        /// <summary>
        /// Colors a pixel at distance radius from the curve center, with the outer edge at
        /// maxRadius. Without smoothing, a pixel wholly inside maxRadius minus borderWidth gets the
        /// fill, one straddling that line gets a half blend, and the rest get the border color.
        /// Alpha is full inside maxRadius, half on the rounding edge and zero beyond. Example with
        /// maxRadius 8 and width 1: radius 7.3 has ceiling 8 and round 7, so it gets the border
        /// color at half alpha.
        /// </summary>
        private Color GetRadialColor(double radius, double maxRadius, int borderWidth, Color mainColor, Color borderColor)
        {
            Color includeBorder;
            if (borderWidth > 0)
            {
                if (!IsSmooth)
                {
                    if (Math.Ceiling(radius) < maxRadius - borderWidth)
                    {
                        includeBorder = mainColor;
                    }
                    else
                    {
                        if (Math.Round(radius) < maxRadius - borderWidth)
                        {
                            includeBorder = Color.Lerp(mainColor, borderColor, 0.5f);
                        }
                        else
                        {
                            includeBorder = borderColor;
                        }
                    }
                }
                else
                {
                    includeBorder = mainColor;
                }
            }
            else
            {
                includeBorder = mainColor;
            }

            var output = new Color(includeBorder.r, includeBorder.g, includeBorder.b, 0);
            if (Math.Round(radius) < maxRadius)
                output = Color.Lerp(output, includeBorder, 0.5f);

            if (Math.Ceiling(radius) < maxRadius)
                output = includeBorder;

            // Smoothing ignores the border color and fades alpha over the outer borderWidth
            // pixels: maxRadius 8, width 2 and radius 7 give factor 0.5, so half the alpha.
            if (IsSmooth && borderWidth != 0)
            {
                var lerp = Mathf.Clamp((float)(maxRadius - radius), 0, borderWidth) / borderWidth;
                output = Color.Lerp(new Color(output.r, output.g, output.b, 0), output, lerp);
            }
            return output;
        }

        public Texture GetMainSprite()
        {
            // Runs every queued release first, so textures of collected styles are freed whenever
            // any style's fill is requested.
            while (Released.TryDequeue(out var release))
            {
                release();
            }
            // Built once from MainColor; later changes to MainColor do not reach this cached
            // texture.
            if (mainSprite == null)
            {
                var texture = CreateTexture(1, 1);
                texture.SetPixel(0, 0, MainColor);
                texture.Apply();
                mainSprite = texture;
            }
            return mainSprite;
        }

        public Texture RenderCorner(int radius)
        {
            // Square with a side of twice the radius and the curve center at (radius, radius).
            var tex = CreateTexture(radius * 2, radius * 2);

            var offsetX = radius;
            var offsetY = radius;

            var pixels = new Color[tex.width * tex.height];
            for (int i = 0; i < tex.width; i++)
            {
                for (int j = 0; j < tex.height; j++)
                {
                    int x = i - offsetX;
                    int y = j - offsetY;

                    // Coordinates at or before the center move one step up, so no pixel sits at
                    // distance zero. With radius 8, pixel (0,0) maps to (-7,-7), about 9.9 away,
                    // which is beyond 8 and so fully transparent.
                    if (x <= 0) x += 1;
                    if (y <= 0) y += 1;

                    double dist = Math.Sqrt(x * x + y * y);
                    var color = GetRadialColor(dist, radius, BorderWidth, MainColor, BorderColor);
                    // Row-major index with j as the row, the layout SetPixels takes.
                    int index = tex.width * j + i;
                    pixels[index] = color;
                }
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Each strip holds one pixel per distance from 0 to radius-1, colored as the corner would
        /// be along a straight line.
        /// </summary>
        private (Texture2D, Texture2D) RenderSides(int radius)
        {
            var leftSide = CreateTexture(radius, 1);
            var topSide = CreateTexture(1, radius);

            for (int i = 0; i < radius; i++)
            {
                var color = GetRadialColor(i, radius, BorderWidth, MainColor, BorderColor);
                // Mirrored so distance grows toward x = 0; in the top strip it grows with y
                // instead.
                leftSide.SetPixel(leftSide.width - i - 1, 0, color);
                topSide.SetPixel(0, i, color);
            }
            leftSide.Apply();
            topSide.Apply();
            return (leftSide, topSide);
        }

        /// <summary>
        /// Bakes a set on the first request for a radius and returns the cached one after that.
        /// </summary>
        public BorderSpriteSet GetSprites(int radius)
        {
            if (!SpriteSets.ContainsKey(radius))
                SpriteSets.Add(radius, new BorderSpriteSet(this, radius));
            return SpriteSets[radius];
        }

        /// <summary>
        /// Hover and Active replace the fill color; any other state keeps MainColor. The border
        /// pass runs only when BorderWidth is above zero.
        /// </summary>
        public void Draw(Rect rect, FGUIStyleState state)
        {
            Color mainColor = MainColor;
            if (state == FGUIStyleState.Hover) mainColor = HoverColor;
            if (state == FGUIStyleState.Active) mainColor = ActiveColor;

            FGUI.DrawColor(rect, mainColor, BorderRadius, 0f);
            if (BorderWidth > 0)
                FGUI.DrawColor(rect, BorderColor, BorderRadius, BorderWidth);
        }

        /// <summary>
        /// Draws four 50-pixel previews left to right from pos: fill, corner, left strip and top
        /// strip. It builds the set for BorderRadius if that set is not cached yet.
        /// </summary>
        public void DebugDraw(Vector2 pos)
        {
            var sprites = GetSprites(BorderRadius);

            var debugWinSize = new Rect(0, 0, 50, 50);
            debugWinSize.Set(pos.x, pos.y, debugWinSize.width, debugWinSize.height);
            FGUI.Draw(debugWinSize, GetMainSprite());
            debugWinSize.Set(pos.x + debugWinSize.width, pos.y, debugWinSize.width, debugWinSize.height);
            FGUI.Draw(debugWinSize, sprites.corner);
            debugWinSize.Set(pos.x + debugWinSize.width * 2f, pos.y, debugWinSize.width, debugWinSize.height);
            FGUI.Draw(debugWinSize, sprites.left);
            debugWinSize.Set(pos.x + debugWinSize.width * 3f, pos.y, debugWinSize.width, debugWinSize.height);
            FGUI.Draw(debugWinSize, sprites.top);
        }
    }

    public enum FGUIStyleState
    {
        Default,
        Hover,
        Active
    }
}
