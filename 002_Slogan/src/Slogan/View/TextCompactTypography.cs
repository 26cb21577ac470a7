/*
 * Fits a string into a WPF TextBlock, either as one line at a larger font size or wrapped by hand
 * into several lines at a smaller size, driven by attached properties set on the TextBlock.
 * Setting CompactText runs OnTextChanged, which copies the attached width limit onto the
 * TextBlock, logs the settings and calls Typography. Typography measures the whole text with
 * FormattedText at the single-line size and keeps it as one line if it fits. Otherwise it switches
 * to the multi-line size and grows each line one character at a time, measuring after each one. At
 * most MaxLineCount lines are written back as inlines separated by LineBreak elements.
 */
using log4net;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Slogan.View
{
    public static class TextCompactTypography
    {
        #region Logger
        private static readonly ILog log = LogManager.GetLogger(nameof(TextCompactTypography));
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Only this property has a change callback, so the width, font sizes and line cap must
        /// already be set when CompactText changes. Changing them afterwards does not lay the text
        /// out again until CompactText gets a different value.
        /// </summary>
        public static readonly DependencyProperty CompactTextProperty = DependencyProperty.RegisterAttached(
            "CompactText", typeof(string), typeof(TextCompactTypography),
            new PropertyMetadata(string.Empty, OnTextChanged));

        public static string GetCompactText(DependencyObject obj)
        {
            return (string)obj.GetValue(CompactTextProperty);
        }

        public static void SetCompactText(DependencyObject obj, string value)
        {
            obj.SetValue(CompactTextProperty, value);
        }


        /// <summary>
        /// Copied onto TextBlock.MaxWidth when the text changes. It is the width limit for both the
        /// single-line test and every wrapped line.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.RegisterAttached(
            "MaxWidth", typeof(double), typeof(TextCompactTypography),
            new PropertyMetadata(0d));

        public static double GetMaxWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(MaxWidthProperty);
        }
        public static void SetMaxWidth(DependencyObject obj, double value)
        {
            obj.SetValue(MaxWidthProperty, value);
        }

        /// <summary>
        /// Used for the first measurement of every layout and kept when the text fits on one line.
        /// </summary>
        public static readonly DependencyProperty SingleLineFontSizeProperty = DependencyProperty.RegisterAttached(
            "SingleLineFontSize", typeof(double), typeof(TextCompactTypography),
            new PropertyMetadata(30d));
        public static double GetSingleLineFontSize(DependencyObject obj)
        {
            return (double)obj.GetValue(SingleLineFontSizeProperty);
        }

        public static void SetSingleLineFontSize(DependencyObject obj, double value)
        {
            obj.SetValue(SingleLineFontSizeProperty, value);
        }

        /// <summary>
        /// Applied only when the text overflows at the single-line size, so wrapped lines are
        /// measured at this size.
        /// </summary>
        public static readonly DependencyProperty MultiLineFontSizeProperty = DependencyProperty.RegisterAttached(
            "MultiLineFontSize", typeof(double), typeof(TextCompactTypography),
            new PropertyMetadata(20d));

        public static double GetMultiLineFontSize(DependencyObject obj)
        {
            return (double)obj.GetValue(MultiLineFontSizeProperty);
        }
        public static void SetMultiLineFontSize(DependencyObject obj, double value)
        {
            obj.SetValue(MultiLineFontSizeProperty, value);
        }

        /// <summary>
        /// Caps how many lines are written, and characters after the last line are dropped. With
        /// the default 3, the ellipsis can only land on the third line.
        /// </summary>
        public static readonly DependencyProperty MaxLineCountProperty = DependencyProperty.RegisterAttached(
            "MaxLineCount", typeof(int), typeof(TextCompactTypography),
            new PropertyMetadata(3));

        public static int GetMaxLineCount(DependencyObject obj)
        {
            return (int)obj.GetValue(MaxLineCountProperty);
        }
        public static void SetMaxLineCount(DependencyObject obj, int value)
        {
            obj.SetValue(MaxLineCountProperty, value);
        }

        // 추가: IsSensitive 속성 정의
        public static readonly DependencyProperty IsSensitiveProperty = DependencyProperty.RegisterAttached(
            "IsSensitive", typeof(bool), typeof(TextCompactTypography),
            new PropertyMetadata(false)); // 기본값: false

        // 추가: IsSensitive 속성의 getter/setter
        public static bool GetIsSensitive(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSensitiveProperty);
        }

        public static void SetIsSensitive(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSensitiveProperty, value);
        }
        #endregion

        /// <summary>
        /// Acts only on a TextBlock with non-empty text. For null or empty text, the block keeps
        /// its previous content, width and font size.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string text = GetCompactText(d);

            if (!string.IsNullOrEmpty(text) && d is TextBlock textBlock)
            {
                double maxWidth = GetMaxWidth(d);
                textBlock.MaxWidth = maxWidth;
                // The sensitive flag only blanks the text in the debug log, and the TextBlock
                // still shows it.
                string paraText = GetIsSensitive(d) ? string.Empty : text;

                log.Debug($"[UI][TextTypography], Context of {nameof(TextCompactTypography)}: " +
                    $"{nameof(MaxWidthProperty)} = [{maxWidth}], " +
                    $"{nameof(SingleLineFontSizeProperty)} = [{GetSingleLineFontSize(d)}], " +
                    $"{nameof(MultiLineFontSizeProperty)} = [{GetMultiLineFontSize(d)}],  " +
                    $"{nameof(MaxLineCountProperty)} = [{GetMaxLineCount(d)}], " +
                    $"{nameof(CompactTextProperty)} = [{paraText}]");

                Typography(text, textBlock);
            }
        }

        private static void Typography(string text, TextBlock textBlock)
        {
            // The previous text may have left the block at the multi-line size. Resetting first
            // makes the measurement below reflect the single-line size.
            ResetText(textBlock);
            // SetCurrentValue changes the shown text without replacing a binding or local value on
            // TextProperty.
            textBlock.SetCurrentValue(TextBlock.TextProperty, text);

            // TextTypography 대상 text에 대한 typeface 설정
            Typeface typeface = new Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                textBlock.FontStretch);

            // TextTypography 대상 text와 typeface에 대한 FormattedText 생성
            FormattedText formattedText = new FormattedText(
                textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground);

            // typography 결과 확인을 위한 결과 검증
            bool isSingleLine = formattedText.Width <= textBlock.MaxWidth;
            string typeText = isSingleLine ? "single" : "multi";

            log.Debug($"[UI][TextTypography], execute [{typeText}] line typography");

            // For example, with MaxWidth 200, text measuring 180 at the single-line size stays one
            // line. Text measuring 260 takes the wrapping path.
            if (isSingleLine)
            {
                FormatSingleLine(textBlock);
            }
            else
            {
                // The font size changes before wrapping, and the typeface is rebuilt from the
                // current font properties, so each partial line is measured as it will be drawn.
                FormatMultiLine(textBlock);

                // 멀티 라인 그림 전 typeface 갱신
                typeface = new Typeface(
                    textBlock.FontFamily,
                    textBlock.FontStyle,
                    textBlock.FontWeight,
                    textBlock.FontStretch);

                // chars holds the line being built and lines holds finished lines. charIndex
                // counts consumed characters to detect the end of the text.
                List<char> chars = new List<char>();
                List<string> lines = new List<string>();
                int charIndex = 0;

                // typography(한 라인 최대 글자 수 & 최대 라인 수)에 따른 주어진 text column의 글자 줄 바꿈 실행
                foreach (var charcter in text)
                {
                    charIndex++;
                    chars.Add(charcter);
                    // Text is overwritten with the partial line only so it can be measured. The
                    // Inlines are rebuilt from lines after the loop.
                    textBlock.Text = string.Join(string.Empty, chars);

                    // typography 결과 확인을 위한 결과 검증을 위해, FormattedText를 다시 생성하는 로직으로 변경
                    formattedText = new FormattedText(
                        textBlock.Text,
                        Thread.CurrentThread.CurrentCulture,
                        textBlock.FlowDirection,
                        typeface,
                        textBlock.FontSize,
                        textBlock.Foreground);

                    // 라인 결과 최종 검증
                    isSingleLine = formattedText.Width <= textBlock.MaxWidth;

                    // The character that caused the overflow is removed here and starts the next
                    // line. Each stored line is therefore the longest run of characters that fits.
                    if (!isSingleLine)
                    {
                        // column에 최대 길이로 text를 넣고 증분을 위해, 결과 검증 결과가 참이 아닐 때 이전 문자 삭제
                        chars.RemoveAt(chars.Count - 1);

                        // This is true when the line about to be stored is the last one allowed.
                        // With MaxLineCount 3, once two lines are stored, the third overflowing
                        // line has its final character replaced, not extended, by '…'.
                        if (lines.Count >= GetMaxLineCount(textBlock) - 1)
                        {
                            chars[chars.Count - 1] = '…';
                        }

                        lines.Add(string.Join(string.Empty, chars));

                        // 마지막 문자부터 다시 구성
                        chars.Clear();
                        // The overflowing character begins the new line, so no character is
                        // skipped between lines.
                        chars.Add(charcter);
                    }

                    // Stores the unfinished last line once the final character is consumed, so
                    // text ending mid-line is kept.
                    if (charIndex == text.Length)
                    {
                        lines.Add(string.Join(string.Empty, chars));
                    }

                    // Stops as soon as the cap is reached, and the rest of the text is not shown.
                    if (lines.Count >= GetMaxLineCount(textBlock))
                    {
                        break;
                    }
                }

                // Inlines Clear 후, lines column에 text 추가
                textBlock.Inlines.Clear();
                // Every line, the last one included, is followed by a LineBreak.
                foreach (var line in lines)
                {
                    textBlock.Inlines.Add(line);
                    textBlock.Inlines.Add(new LineBreak());
                }
            }
        }

        /// <summary>
        /// Called only on the overflow path, before the wrapping loop.
        /// </summary>
        private static void FormatMultiLine(TextBlock textBlock)
        {
            // 멀티 라인 글꼴 크기로 설정
            textBlock.FontSize = GetMultiLineFontSize(textBlock);
        }

        private static void FormatSingleLine(TextBlock textBlock)
        {
            // 싱글 라인 글꼴 크기로 설정
            textBlock.FontSize = GetSingleLineFontSize(textBlock);
        }

        /// <summary>
        /// Runs at the start of every layout, so each measurement begins at the single-line size.
        /// </summary>
        private static void ResetText(TextBlock textBlock)
        {
            textBlock.FontSize = GetSingleLineFontSize(textBlock);
        }
    }
}
