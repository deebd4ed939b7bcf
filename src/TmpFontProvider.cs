/*
 * Maps the model's font and text-alignment enums to TextMeshPro values. Font assets are loaded
 * from Resources by path the first time a font is requested, then kept in one static dictionary
 * keyed by font. Later requests for that font return the stored asset without loading again. Both
 * font getters share that cache, and the alignment mapping uses no state.
 */
using System.Collections.Generic;
using Model.Enums;
using TMPro;
using UnityEngine;

public class TmpFontProvider
{
	/// <summary>
	/// Checks the cache first and loads only on a miss. A null result from Resources.Load is still
	/// stored, so that font keeps returning null without another load attempt.
	/// </summary>
	internal static TMP_FontAsset GetFontAssetFromFolder(Model.Enums.Font font)
	{
		if (!TmpFontProvider.fontCache.ContainsKey(font))
		{
			TmpFontProvider.fontCache[font] = TmpFontProvider.LoadFontAsset(font);
		}
		return TmpFontProvider.fontCache[font];
	}

	/// <summary>
	/// Each listed font maps to one fixed path under the "TMP Fonts" Resources folder. Several
	/// fonts use weight suffixes in their paths, such as Yahfie with -Normal, -Heavy and -Light.
	/// </summary>
	private static TMP_FontAsset LoadFontAsset(Model.Enums.Font font)
	{
		switch (font)
		{
		case Model.Enums.Font.AlexBrush:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/AlexBrush-Regular");
		case Model.Enums.Font.ArchitectsDaughter:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/ArchitectsDaughter");
		case Model.Enums.Font.Averia:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Averia-Regular");
		case Model.Enums.Font.AveriaBold:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Averia-Bold");
		case Model.Enums.Font.Bilbo:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Bilbo-Regular");
		case Model.Enums.Font.BilboSwashCaps:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/BilboSwashCaps-Regular");
		case Model.Enums.Font.BrushRunes:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/BrushRunes");
		case Model.Enums.Font.CalligraphyDragonRunes:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/CalligraphyDragonRunes-Medi");
		case Model.Enums.Font.CCokerHand:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/CCokerHand1");
		case Model.Enums.Font.Dashley:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Dashley");
		case Model.Enums.Font.Eadui:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Eadui");
		case Model.Enums.Font.EngineerHand:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/EngineerHand");
		case Model.Enums.Font.Feltpen:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Feltpen");
		case Model.Enums.Font.Graziano:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Graziano");
		case Model.Enums.Font.GreatVibes:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/GreatVibes-Regular");
		case Model.Enums.Font.LibertinusSans:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Libertinussans-Regular");
		case Model.Enums.Font.Neythal:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/neythal-regular");
		case Model.Enums.Font.NeythalBold:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/neythal-bold");
		case Model.Enums.Font.RonsFont:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/RonsFont");
		case Model.Enums.Font.Yahfie:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Yahfie-Normal");
		case Model.Enums.Font.YahfieBold:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Yahfie-Heavy");
		case Model.Enums.Font.YahfieLight:
			return Resources.Load<TMP_FontAsset>("TMP Fonts/Yahfie-Light");
		}
		// Any enum value without a case above gets Averia regular, the same asset that Font.Averia
		// loads.
		return Resources.Load<TMP_FontAsset>("TMP Fonts/Averia-Regular");
	}

	/// <summary>
	/// Runs the same steps over the same cache, so a font loaded through either getter is returned
	/// by both.
	/// </summary>
	internal static TMP_FontAsset GetFontAssetFromFolderAlt(Model.Enums.Font font)
	{
		if (!TmpFontProvider.fontCache.ContainsKey(font))
		{
			TmpFontProvider.fontCache[font] = TmpFontProvider.LoadFontAsset(font);
		}
		return TmpFontProvider.fontCache[font];
	}

	/// <summary>
	/// Entries are added on first use and never removed, so each asset stays referenced for the
	/// life of the class.
	/// </summary>
	private static Dictionary<Model.Enums.Font, TMP_FontAsset> fontCache = new Dictionary<Model.Enums.Font, TMP_FontAsset>();

	public static TextAlignmentOptions ToAlignmentOptions(Model.Enums.TextAlignment alignment)
	{
		if (alignment == Model.Enums.TextAlignment.Left)
		{
			return TextAlignmentOptions.Left;
		}
		if (alignment == Model.Enums.TextAlignment.Right)
		{
			return TextAlignmentOptions.Right;
		}
		if (alignment == Model.Enums.TextAlignment.Center)
		{
			return TextAlignmentOptions.Center;
		}
		// Every value other than the four handled here falls back to left alignment.
		if (alignment != Model.Enums.TextAlignment.Justify)
		{
			return TextAlignmentOptions.Left;
		}
		return TextAlignmentOptions.Justified;
	}
}
