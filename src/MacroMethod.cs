using System.Collections.Generic;
using QRCoder;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers the windows share: digit sprites, zero-padded numbers, names cut to fit their label
/// and QR code sprites.
/// </summary>
public static class MacroMethod
{
    /// <summary>
    /// Shows value with one sprite per image, most significant digit first, padded with zeros
    /// (80 on three images: 0, 8, 0). sheet holds the sprites for 0 to 9.
    /// </summary>
    public static void SetSpriteNumber(int value, List<Image> digits, Sprite[] sheet)
    {
        value = Mathf.Max(value, 0);
        for (int i = digits.Count - 1; i >= 0; i--)
        {
            if (value % 10 < sheet.Length)
            {
                digits[i].sprite = sheet[value % 10];
            }
            value /= 10;
        }
    }

    /// <summary>
    /// Writes value padded with zeros to width digits: 12 with width 4 gives "0012".
    /// </summary>
    public static void SetTextNumber(int value, Text text, int width)
    {
        text.text = value.ToString().PadLeft(width, '0');
    }

    /// <summary>
    /// Sets the text, cut to the width of its label with "..." when it does not fit.
    /// </summary>
    public static void CheckNameCount(this Text text, string s)
    {
        CheckName(text, (int)text.GetComponent<RectTransform>().rect.width, s);
    }

    /// <summary>
    /// Sets the text, cut to maxWidth with "..." when it does not fit. Widths are estimated from
    /// the font size: a CJK character is one font size wide, any other character half of it.
    /// A width of 0 or less leaves the text whole.
    /// </summary>
    public static void CheckName(Text text, int maxWidth, string s)
    {
        s = s ?? string.Empty;
        float size = text.fontSize;
        float width = 0;
        for (int i = 0; i < s.Length; i++)
        {
            width += s[i] > 0xFF ? size : size / 2;
        }
        if (maxWidth <= 0 || width <= maxWidth)
        {
            text.text = s;
            return;
        }
        // Room for the three dots, each about a quarter of the font size wide.
        width = size * 0.75f;
        int count = 0;
        while (count < s.Length && width + (s[count] > 0xFF ? size : size / 2) <= maxWidth)
        {
            width += s[count] > 0xFF ? size : size / 2;
            count++;
        }
        text.text = s.Substring(0, count) + "...";
    }

    /// <summary>
    /// A QR code of url as a sprite, one pixel per module (quiet zone included), black on white.
    /// </summary>
    public static Sprite CreatQrSprite(string url)
    {
        List<System.Collections.BitArray> matrix;
        using (QRCodeGenerator generator = new QRCodeGenerator())
        {
            matrix = generator.CreateQrCode(url ?? string.Empty, QRCodeGenerator.ECCLevel.M).ModuleMatrix;
        }
        int size = matrix.Count;
        Texture2D texture = new Texture2D(size, size);
        texture.filterMode = FilterMode.Point;
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Matrix rows run top down, texture rows bottom up.
                texture.SetPixel(x, size - 1 - y, matrix[y][x] ? Color.black : Color.white);
            }
        }
        texture.Apply();
        return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }
}
