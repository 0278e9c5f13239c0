/*
 * Turns color strings into Unity Color values and keeps a fixed palette of base and hover colors
 * built from hex codes. Parse tries Unity's HTML parser first, then a short name table, then the
 * fallback. The static fields are filled through Parse when the class is first used. LerpHSV
 * blends two colors in hue, saturation and value space.
 */
using UnityEngine;

namespace Forge
{
	public class FGUIColors
	{
		public static Color Parse(string rgb, Color alt)
		{
			Color colorFromCode;
			if(ColorUtility.TryParseHtmlString(rgb, out colorFromCode))
				return colorFromCode;
			
			// This table is reached only when the HTML parser rejects the string; a name not
			// listed here falls through to alt.
			switch(rgb)
			{
			case("red"): return Color.red;
			case("cyan"): return Color.cyan;
			case("clear"): return Color.clear;
			case("grey"): return Color.grey;
			case("gray"): return Color.gray;
			case("magenta"): return Color.magenta;
			case("yellow"): return Color.yellow;
			case("lime"): return Color.yellow;
			case("black"): return Color.black;
			case("white"): return Color.white;
			case("green"): return Color.green;
			case("blue"): return Color.blue;
			}

			return alt;
		}
		
		/// <summary>
		/// Any string that is not recognized comes back red.
		/// </summary>
		public static Color Parse(string rgb)
		{
			return Parse(rgb, Color.red);
		}
		
		/// <summary>
		/// The four-digit form carries alpha, so this color has zero alpha.
		/// </summary>
		public static readonly Color Transparent = Parse("#0000");
		public static readonly Color TransparentHover = Parse("#0001");
		public static readonly Color Red = Parse("#e84c3d");
		public static readonly Color RedHover = Parse("#ee6f66");
		public static readonly Color Orange = Parse("#f39c11");
		public static readonly Color OrangeHover = Parse("#f5b517");
		public static readonly Color Green = Parse("#2dcc70");
		public static readonly Color GreenHover = Parse("#58d68d");
		public static readonly Color Blue = Parse("#3598db");
		public static readonly Color BlueHover = Parse("#5cade2");
		public static readonly Color White = Parse("#ffffff");
		public static readonly Color WhiteHover = Parse("#eee");
		public static readonly Color Gray = Parse("#202020");
		public static readonly Color GrayHover = Parse("#303030");
		public static readonly Color LightGray = Parse("#dddddd");
		public static readonly Color LightGrayHover = Parse("#cccccc");
		
		public static Color LerpHSV(Color A, Color B, float ratio)
		{
			float hA, sA, vA;
			float hB, sB, vB;
			Color.RGBToHSV(A, out hA, out sA, out vA);
			Color.RGBToHSV(B, out hB, out sB, out vB);
			// Hue is lerped without wrapping, so hues 0.9 and 0.1 at ratio 0.5 give 0.5 instead of
			// passing through 0. Alpha is not carried over.
			return Color.HSVToRGB(Mathf.Lerp(hA, hB, ratio), Mathf.Lerp(sA, sB, ratio), Mathf.Lerp(vA, vB, ratio));
		}
	}
}
