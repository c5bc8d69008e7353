/*
 * Builds a fixed catalogue of named Android colors and returns it sorted so that similar hues sit
 * together, and offers a test for whether a color reads as light. GetColorList fills a dictionary
 * from name to Color, flattens it to name/color pairs and sorts them with the private
 * CompareColor, which orders by hue, then saturation, then brightness. IsLightColor stands apart
 * and scores a color by a weighted sum of its red, green and blue channels. No state is kept
 * between calls, and each call to GetColorList builds a new dictionary and list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Daldevel.Utils.Android
{
    /// <summary>
    /// Stateless helpers: every member is static and works only on its arguments or on collections
    /// it builds locally.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Returns one entry per name added below, each pairing the display name with its Color, in
        /// hue-saturation-brightness order rather than insertion order; each call hands back a new
        /// list.
        /// </summary>
        public static List<KeyValuePair<string, Color>> GetColorList()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so adding a name that is
            // already present below makes the whole call fail; every name must be unique.
            var colorDict = new Dictionary<string, Color>();
            colorDict.Add("AliceBlue", Color.AliceBlue);
            colorDict.Add("PowderBlue", Color.PowderBlue);
            colorDict.Add("PaleTurquoise", Color.PaleTurquoise);
            colorDict.Add("MediumTurquoise", Color.MediumTurquoise);
            colorDict.Add("Turquoise", Color.Turquoise);
            colorDict.Add("DarkTurquoise", Color.DarkTurquoise);
            colorDict.Add("Aqua", Color.Aqua);
            colorDict.Add("LightSteelBlue", Color.LightSteelBlue);
            colorDict.Add("LightBlue", Color.LightBlue);
            colorDict.Add("LightSkyBlue", Color.LightSkyBlue);
            colorDict.Add("SkyBlue", Color.SkyBlue);
            colorDict.Add("CornflowerBlue", Color.CornflowerBlue);
            colorDict.Add("CadetBlue", Color.CadetBlue);
            colorDict.Add("SteelBlue", Color.SteelBlue);
            colorDict.Add("RoyalBlue", Color.RoyalBlue);
            colorDict.Add("DodgerBlue", Color.DodgerBlue);
            colorDict.Add("DeepSkyBlue", Color.DeepSkyBlue);
            colorDict.Add("Blue", Color.Blue);
            colorDict.Add("MediumBlue", Color.MediumBlue);
            colorDict.Add("DarkBlue", Color.DarkBlue);
            colorDict.Add("MidnightBlue", Color.MidnightBlue);
            colorDict.Add("Navy", Color.Navy);
            colorDict.Add("MediumSlateBlue", Color.MediumSlateBlue);
            colorDict.Add("BlueViolet", Color.BlueViolet);
            colorDict.Add("SlateBlue", Color.SlateBlue);
            colorDict.Add("DarkSlateBlue", Color.DarkSlateBlue);
            colorDict.Add("OrangeRed", Color.OrangeRed);
            colorDict.Add("Red", Color.Red);
            colorDict.Add("PaleVioletRed", Color.PaleVioletRed);
            colorDict.Add("IndianRed", Color.IndianRed);
            colorDict.Add("MediumVioletRed", Color.MediumVioletRed);
            colorDict.Add("DarkRed", Color.DarkRed);
            colorDict.Add("GreenYellow", Color.GreenYellow);
            colorDict.Add("YellowGreen", Color.YellowGreen);
            colorDict.Add("PaleGreen", Color.PaleGreen);
            colorDict.Add("LightGreen", Color.LightGreen);
            // Built from explicit red, green and blue components instead of a Color property, as
            // are LightGray, Silver, DarkGray and Gray further down; their position in the result
            // still comes only from CompareColor.
            colorDict.Add("DarkSeaGreen", new Color(143, 188, 143));
            colorDict.Add("LawnGreen", Color.LawnGreen);
            colorDict.Add("Lime", Color.Lime);
            colorDict.Add("DarkOliveGreen", Color.DarkOliveGreen);
            colorDict.Add("MediumSeaGreen", Color.MediumSeaGreen);
            colorDict.Add("LimeGreen", Color.LimeGreen);
            colorDict.Add("Chartreuse", Color.Chartreuse);
            colorDict.Add("SeaGreen", Color.SeaGreen);
            colorDict.Add("ForestGreen", Color.ForestGreen);
            colorDict.Add("LightSeaGreen", Color.LightSeaGreen);
            colorDict.Add("SpringGreen", Color.SpringGreen);
            colorDict.Add("MediumSpringGreen", Color.MediumSpringGreen);
            colorDict.Add("DarkGreen", Color.DarkGreen);
            colorDict.Add("DarkCyan", Color.DarkCyan);
            colorDict.Add("Teal", Color.Teal);
            colorDict.Add("White", Color.White);
            colorDict.Add("Ivory", Color.Ivory);
            colorDict.Add("LightYellow", Color.LightYellow);
            colorDict.Add("Yellow", Color.Yellow);
            colorDict.Add("Snow", Color.Snow);
            colorDict.Add("FloralWhite", Color.FloralWhite);
            colorDict.Add("LemonChiffon", Color.LemonChiffon);
            colorDict.Add("Cornsilk", Color.Cornsilk);
            colorDict.Add("SeaShell", Color.SeaShell);
            colorDict.Add("LavenderBlush", Color.LavenderBlush);
            colorDict.Add("PapayaWhip", Color.PapayaWhip);
            colorDict.Add("BlanchedAlmond", Color.BlanchedAlmond);
            colorDict.Add("MistyRose", Color.MistyRose);
            colorDict.Add("Bisque", Color.Bisque);
            colorDict.Add("Moccasin", Color.Moccasin);
            colorDict.Add("NavajoWhite", Color.NavajoWhite);
            colorDict.Add("PeachPuff", Color.PeachPuff);
            colorDict.Add("Gold", Color.Gold);
            colorDict.Add("Pink", Color.Pink);
            colorDict.Add("LightPink", Color.LightPink);
            colorDict.Add("Orange", Color.Orange);
            colorDict.Add("LightSalmon", Color.LightSalmon);
            colorDict.Add("DarkOrange", Color.DarkOrange);
            colorDict.Add("Coral", Color.Coral);
            colorDict.Add("HotPink", Color.HotPink);
            colorDict.Add("Tomato", Color.Tomato);
            colorDict.Add("DeepPink", Color.DeepPink);
            colorDict.Add("Fuchsia", Color.Fuchsia);
            colorDict.Add("OldLace", Color.OldLace);
            colorDict.Add("LightGoldenrodYellow", Color.LightGoldenrodYellow);
            colorDict.Add("Linen", Color.Linen);
            colorDict.Add("AntiqueWhite", Color.AntiqueWhite);
            colorDict.Add("Salmon", Color.Salmon);
            colorDict.Add("GhostWhite", Color.GhostWhite);
            colorDict.Add("MintCream", Color.MintCream);
            colorDict.Add("WhiteSmoke", Color.WhiteSmoke);
            colorDict.Add("Beige", Color.Beige);
            colorDict.Add("Wheat", Color.Wheat);
            colorDict.Add("SandyBrown", Color.SandyBrown);
            colorDict.Add("Azure", Color.Azure);
            colorDict.Add("Honeydew", Color.Honeydew);
            colorDict.Add("Khaki", Color.Khaki);
            colorDict.Add("LightCoral", Color.LightCoral);
            colorDict.Add("PaleGoldenrod", Color.PaleGoldenrod);
            colorDict.Add("Violet", Color.Violet);
            colorDict.Add("DarkSalmon", Color.DarkSalmon);
            colorDict.Add("Lavender", Color.Lavender);
            colorDict.Add("LightCyan", Color.LightCyan);
            colorDict.Add("BurlyWood", Color.BurlyWood);
            colorDict.Add("Plum", Color.Plum);
            colorDict.Add("Gainsboro", Color.Gainsboro);
            colorDict.Add("Crimson", Color.Crimson);
            colorDict.Add("Goldenrod", Color.Goldenrod);
            colorDict.Add("Orchid", Color.Orchid);
            colorDict.Add("Thistle", Color.Thistle);
            colorDict.Add("LightGray", new Color(211, 211, 211));
            colorDict.Add("Tan", Color.Tan);
            colorDict.Add("Chocolate", Color.Chocolate);
            colorDict.Add("Peru", Color.Peru);
            colorDict.Add("Silver", new Color(187, 187, 187));
            colorDict.Add("DarkKhaki", Color.DarkKhaki);
            colorDict.Add("RosyBrown", Color.RosyBrown);
            colorDict.Add("MediumOrchid", Color.MediumOrchid);
            colorDict.Add("DarkGoldenrod", Color.DarkGoldenrod);
            colorDict.Add("Firebrick", Color.Firebrick);
            colorDict.Add("DarkGray", new Color(169, 169, 169));
            colorDict.Add("Brown", Color.Brown);
            colorDict.Add("Sienna", Color.Sienna);
            colorDict.Add("DarkOrchid", Color.DarkOrchid);
            colorDict.Add("MediumPurple", Color.MediumPurple);
            colorDict.Add("SaddleBrown", Color.SaddleBrown);
            colorDict.Add("DarkMagenta", Color.DarkMagenta);
            colorDict.Add("Gray", new Color(128, 128, 128));
            colorDict.Add("Olive", Color.Olive);
            colorDict.Add("Purple", Color.Purple);
            colorDict.Add("Maroon", Color.Maroon);
            colorDict.Add("Aquamarine", Color.Aquamarine);
            colorDict.Add("LightSlateGray", Color.LightSlateGray);
            colorDict.Add("SlateGray", Color.SlateGray);
            colorDict.Add("OliveDrab", Color.OliveDrab);
            colorDict.Add("DimGray", Color.DimGray);
            colorDict.Add("MediumAquamarine", Color.MediumAquamarine);
            colorDict.Add("Indigo", Color.Indigo);
            colorDict.Add("DarkSlateGray", Color.DarkSlateGray);
            colorDict.Add("Black", Color.Black);

            // Flattening to a list is needed because a Dictionary has no defined order to sort;
            // each KeyValuePair keeps the name in Key and the color in Value.
            var list = colorDict.ToList();
            // List.Sort is not stable, so entries that CompareColor reports as equal may end up in
            // either order relative to each other, not necessarily in the order they were added.
            list.Sort((ca1, ca2) => CompareColor(ca1.Value, ca2.Value));

            return list;
        }

        /// <summary>
        /// Alpha plays no part in the test, so only the red, green and blue channels decide whether
        /// a color counts as light.
        /// </summary>
        public static bool IsLightColor(Color color)
        {
            // The weights sum to 1.0, so the score stays within 0 to 255 and green counts most;
            // for example white (255, 255, 255) scores 255 and is light, while the Gray entry
            // above (128, 128, 128) scores 128 and is not.
            var sortval = 0.2126 * color.R + 0.7152 * color.G + 0.0722 * color.B;
            // The comparison is strict, so a score of exactly 200 counts as not light.
            return sortval > 200;
        }

        /// <summary>
        /// Comparison for List.Sort: negative when c1 belongs before c2, positive after, zero when
        /// all three keys tie. Keys are tried in the order hue, saturation, brightness, each
        /// ascending, and a later key is consulted only when every earlier one is exactly equal.
        /// </summary>
        private static int CompareColor(Color c1, Color c2)
        {
            // All three values are computed up front even though saturation and brightness matter
            // only when the hues tie.
            float satC1 = c1.GetSaturation();
            float satC2 = c2.GetSaturation();
            float hueC1 = c1.GetHue();
            float hueC2 = c2.GetHue();
            float brightC1 = c1.GetBrightness();
            float brightC2 = c2.GetBrightness();

            // Hue dominates: a lower hue sorts first however pale or dark the color is, so the
            // list runs around the hue circle rather than from light to dark.
            if (hueC1 < hueC2)
            {
                return -1;
            }
            else if (hueC1 > hueC2)
            {
                return 1;
            }
            else
            {
                // Only exact float equality of hues reaches this point, so hues differing by any
                // tiny amount are never compared by saturation.
                if (satC1 < satC2)
                {
                    return -1;
                }
                else if (satC1 > satC2)
                {
                    return 1;
                }
                else
                {
                    // Final tie-break: among colors with identical hue and saturation, the darker
                    // one comes first.
                    if (brightC1 < brightC2)
                    {
                        return -1;
                    }
                    else if (brightC1 > brightC2)
                    {
                        return 1;
                    }
                    else
                    {
                        // Zero means the pair cannot be told apart by this ordering even though
                        // their names differ.
                        return 0;
                    }
                }
            }
        }
    }
}
