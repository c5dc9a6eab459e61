/*
 * Extension methods that lay out framed text on a ReportPage: name/value rows, headers, localized
 * text and word-wrapped paragraphs. WrapTextLines measures text character by character against the
 * rectangle width to build lines. PutTextWithWrapping draws those lines one row height apart and
 * returns the height used. Callers keep a running vertical offset and advance it by the returned
 * heights, so consecutive calls stack rows down the page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Pages.ServiceTools
{
   public static class ReportDrawingHelper
   {
      public const int DefaultStringOffset = 20;
      public const string DefaultFont = "Arial";

      public static void DrawNameValue(this ReportPage page, string name, string value, ref int currentOffset)
      {
         int temp = currentOffset;
         Rect nameRect = new Rect(40, currentOffset, 250, 25);
         page.DrawRectangle(nameRect);
         page.SetTextAlignment(System.Windows.TextAlignment.Left);
         int lineNumber = (int)page.PutTextWithWrapping(nameRect, name, DefaultStringOffset);

         // The value box runs to the bottom of the page less a margin, 150 on a page tagged
         // "title" and 80 otherwise, and is never shorter than 5. Example: page height 1000, an
         // ordinary page and offset 200 give a height of 720.
         double height = page.Height - (page.Tag == "title" ? 150 : 80) - temp;
         Rect valueRect = new Rect(300, temp, page.Width - 40 - 300, height < 5 ? 5 : height);
         page.DrawRectangle(valueRect);
         int valLines = (int)page.PutTextWithWrapping(valueRect, value, DefaultStringOffset);
         // The row advances by the taller of the two texts. That height is in pixels (rows times
         // 20), not a line count. Example: a one-line name (20) and a three-line value (60) move
         // the offset by 60.
         lineNumber = valLines > lineNumber ? valLines : lineNumber;
         currentOffset += lineNumber;
      }

      public static void PutStandardText(this ReportPage page, Rect rect, string text)
      {
         page.DrawRectangle(rect);
         page.SetTextAlignment(System.Windows.TextAlignment.Left);
         page.DrawString(text, rect);
      }

      public static void SetFontRegular11(this ReportPage page)
      {
         page.SetTextFont(DefaultFont, 11, System.Drawing.FontStyle.Regular);
      }

      public static int DrawHeader(this ReportPage page, string header, Rect position)
      {
         // The first eight characters are dropped before localization, so header must be at least
         // eight characters long or Remove throws.
         string headerText = header.Remove(0, 8);
         headerText = ReportSerializationHelper.GetTextLocalization(headerText);
         return (int)page.PutTextWithWrapping(position, headerText, DefaultStringOffset);
      }

      public static int PutLocalizedText(this ReportPage page, string resourceName, Rect position)
      {
         string text = ReportSerializationHelper.GetTextLocalization(resourceName);
         page.SetTextColor(Colors.Black);

         return (int)page.PutTextWithWrapping(position, text, DefaultStringOffset);
      }

      public static double PutTextWithWrapping(this ReportPage page, Rect rect, string text, int lineHeight = DefaultStringOffset)
      {
         if (string.IsNullOrEmpty(text))
         {
            // Empty text still reserves one row height, so callers advance by the same step.
            return lineHeight;
         }

         double result = 0;
         Rect innerRect = rect;
         page.DrawRectangle(rect);
         page.SetTextAlignment(System.Windows.TextAlignment.Left);
         IEnumerable<string> lines = WrapTextLines(page, rect, text);

         foreach (string line in lines)
         {
            result += lineHeight;
            page.DrawString(line, innerRect);
            // Drawing stops once the remaining box is no taller than one row, and later lines are
            // not drawn. Example: a 45-high box with 20-high rows draws lines into heights 45, 25
            // and 5, then stops and returns 60.
            if (innerRect.Height <= lineHeight)
            {
               break;
            }

            innerRect = new Rect(innerRect.Left, innerRect.Top + lineHeight, innerRect.Width, innerRect.Height - lineHeight);
         }

         return result;
      }

      public static int MeasureTextLines(this ReportPage page, Rect rect, string text)
      {
         // Null or empty text counts as one line.
         return WrapTextLines(page, rect, text).Count;
      }

      private static ICollection<string> WrapTextLines(this ReportPage page, Rect rect, string text)
      {
         if (string.IsNullOrEmpty(text))
         {
            return new string[] { text };
         }

         // Lines are built one character at a time, starting from the first character of the text.
         var result = new List<string> { text[0].ToString() };

         for (int i = 1; i < text.Length; i++)
         {
            string lastLine = result[result.Count - 1];

            // проверяем не выйдит ли получившаяся строка за пределы допустимой ширины
            if (page.MeasureString(lastLine + text[i].ToString()).Width > rect.Width)
            {
               // A space that would overflow is dropped. A new empty line starts unless that space
               // is the last character.
               if (text[i].ToString() == " ")
               {
                  if (i < text.Length - 1)
                  {
                     result.Add(string.Empty);
                  }
               }
               else
               {
                  // переносим последнее слово на новую строку, а в старой удаляем последнее слово, если не строка небыла пустой
                  int splitIndex = lastLine.LastIndexOf(" ");
                  // If the line has a space inside it, the partial word after the space moves to
                  // the new line. For example, "ab cd" followed by an overflowing 'e' becomes "ab"
                  // and "cde". Otherwise the character alone starts the new line, which splits a
                  // long word.
                  if (splitIndex > 0 && splitIndex < lastLine.Length - 1)
                  {
                     result.Add(lastLine.Substring(splitIndex).TrimStart() + text[i].ToString());
                     result[result.Count - 2] = lastLine.Remove(splitIndex);
                  }
                  else
                  {
                     result.Add(text[i].ToString());
                  }
               }
            }
            else
            {
               result[result.Count - 1] += text[i].ToString();
            }
         }

         return result;
      }
   }
}
