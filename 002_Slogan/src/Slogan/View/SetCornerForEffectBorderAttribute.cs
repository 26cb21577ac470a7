using System;
using System.Windows;
using Slogan.View.Controls;

namespace Slogan.View
{
    /// <summary>
    /// SetCornerForWindow for a window whose frame is an EffectBorder (shadowed) instead of a
    /// Border: GlobalBaseWindow applies it on Loaded like every corner attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class SetCornerForEffectBorderAttribute : SetCornerForWindowAttribute
    {
        public SetCornerForEffectBorderAttribute(string borderName) : base(borderName) { }

        public SetCornerForEffectBorderAttribute(string borderName, string cornerRadiusStr) : base(borderName, cornerRadiusStr) { }

        public override void SetCorner(Window window, CornerRadius cornerRadius)
        {
            // Same rule as SetCornerForWindow: the global switch wins unless IsIgnoreGlobalEnable.
            bool usedCorner = (IsGlobalEnabledCorner.HasValue ? (IsIgnoreGlobalEnable ? IsEnabledCorner : IsGlobalEnabledCorner.Value) : IsEnabledCorner);
            EffectBorder border = window.FindName(_borderName) as EffectBorder;
            if (border == null) { throw new InvalidOperationException($"can not find effect border named \"{_borderName ?? "null"}\""); }
            border.CornerRadius = usedCorner ? cornerRadius : new CornerRadius(0);
        }
    }
}
