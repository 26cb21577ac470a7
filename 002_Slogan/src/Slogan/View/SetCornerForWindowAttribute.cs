/*
 * An attribute that names a Border in a window and gives its corner radius. SetCorner looks up
 * that border and applies the radius, or zero when corners are disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class SetCornerForWindowAttribute : Attribute
    {
        protected readonly string _borderName;
        /// <summary>
        /// Shared by every instance; null means each attribute uses only its own IsEnabledCorner.
        /// </summary>
        public static bool? IsGlobalEnabledCorner { get; set; }
        public bool IsEnabledCorner { get; set; } = true;
        public bool IsIgnoreGlobalEnable { get; set; } = false;

        protected readonly CornerRadius _cornerRadius;

        public SetCornerForWindowAttribute(string borderName) { _borderName = borderName; }

        public SetCornerForWindowAttribute(string borderName, string cornerRadiusStr)
        {
            _borderName = borderName;
            // "5" becomes a uniform radius and "1,2 3,4" gives four values. Any other count, or a
            // single value that fails to parse, leaves the radius at all zeros.
            string[] splits = cornerRadiusStr.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (splits.Length == 1)
            {
                double value;
                if (double.TryParse(splits[0], out value))
                {
                    _cornerRadius = new CornerRadius(value);
                }
            }
            else if (splits.Length == 4)
            {
                // Unlike the single-value case, a bad number here throws from the constructor.
                double value1 = double.Parse(splits[0]);
                double value2 = double.Parse(splits[1]);
                double value3 = double.Parse(splits[2]);
                double value4 = double.Parse(splits[3]);
                _cornerRadius = new CornerRadius(value1, value2, value3, value4);
            }
        }

        public virtual void SetCorner(Window window)
        {
            SetCorner(window, _cornerRadius);
        }
        public virtual void SetCorner(Window window, CornerRadius cornerRadius)
        {
            // A global value wins unless IsIgnoreGlobalEnable is true. For example, global false
            // with ignore set and IsEnabledCorner true still uses corners.
            bool usedCorner = (IsGlobalEnabledCorner.HasValue ? (IsIgnoreGlobalEnable ? IsEnabledCorner : IsGlobalEnabledCorner.Value) : IsEnabledCorner);
            Border border = window.FindName(_borderName) as Border;
            // A missing border is an error, not a silent no-op, so a wrong name shows up at once.
            if (border == null) { throw new InvalidOperationException($"can not find border named \"{_borderName ?? "null"}\""); }
            border.CornerRadius = usedCorner ? cornerRadius : new CornerRadius(0);
        }
    }
}
