/*
 * Builds and starts WPF opacity, scale, position and size animations for windows and other
 * framework elements; every public method creates its own Storyboard or DoubleAnimation and starts
 * it at once. The storyboard methods find the element through its Name and begin with the element
 * as containing object, so that name must resolve in the element's own name scope;
 * ChangeWidthHeight instead targets the element object directly. All scale animations go through
 * the path RenderTransform.Children[0], so each scale method first makes sure the element has a
 * TransformGroup whose first child is a ScaleTransform. Completion is reported through an Action
 * on a parameter object or through an EventHandler attached to the storyboard or animation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Slogan
{
    /// <summary>
    /// Static helpers only; the nested parameter classes carry the values read by the fade, open
    /// and close methods.
    /// </summary>
    public class AnimationWindowEx
    {
        /// <summary>
        /// 界面元素渐变动画（淡入或淡出动画）
        /// </summary>
        /// <param name="element"></param>
        /// <param name="param"></param>
        /// <param name="isFadeIn"></param>
        public static void FadeInOrFadeOutAnimation(FrameworkElement element, FadeInOrFadeOutAnimationParam param, bool isFadeIn)
        {
            // Runs one opacity change in either direction from a single min/max pair, using two
            // keyframes so an easing curve can shape the whole span.
            Storyboard fadeInorFadeOutStoryboard;
            DoubleAnimationUsingKeyFrames fadeInorFadeOutAnimation;
            KeySpline fadeinorfadeoutKeySpline;
            double opacityMin;
            double opacityMax;

            LinearDoubleKeyFrame linearKeyFrame1;
            SplineDoubleKeyFrame splineKeyFrame;

            fadeInorFadeOutStoryboard = new Storyboard();
            // Attached before Begin, so it fires once when the storyboard ends; a null
            // AnimationCompleted is skipped. Under the default HoldEnd fill the element keeps the
            // end opacity afterwards.
            fadeInorFadeOutStoryboard.Completed += (sender, e) =>
            {
                param.AnimationCompleted?.Invoke();
            };

            // A null Bazier falls back to the control points (0.33,0,0.67,1), a symmetric
            // ease-in-out.
            fadeinorfadeoutKeySpline = param.Bazier ?? new KeySpline(0.33, 0, 0.67, 1);

            fadeInorFadeOutAnimation = new DoubleAnimationUsingKeyFrames();
            fadeInorFadeOutAnimation.Duration = new Duration(param.Duration);

            // The direction only swaps the endpoints: with MinOpacity 0 and MaxOpacity 1, isFadeIn
            // true runs 0 to 1 and false runs 1 to 0.
            opacityMin = isFadeIn ? param.MinOpacity : param.MaxOpacity;
            opacityMax = isFadeIn ? param.MaxOpacity : param.MinOpacity;

            // The linear frame at 0 percent sets the start value on the first tick, so the fade
            // begins from opacityMin whatever the current opacity; the spline frame at 100 percent
            // then eases all the way to opacityMax.
            linearKeyFrame1 = new LinearDoubleKeyFrame(opacityMin, KeyTime.FromPercent(0));
            splineKeyFrame = new SplineDoubleKeyFrame(opacityMax, KeyTime.FromPercent(1), fadeinorfadeoutKeySpline);
            fadeInorFadeOutAnimation.KeyFrames.Add(linearKeyFrame1);
            fadeInorFadeOutAnimation.KeyFrames.Add(splineKeyFrame);

            Storyboard.SetTargetName(fadeInorFadeOutAnimation, element.Name);
            // Window.OpacityProperty is the Opacity property inherited from UIElement, so this
            // path works for any FrameworkElement, not only windows.
            Storyboard.SetTargetProperty(fadeInorFadeOutAnimation, new PropertyPath(Window.OpacityProperty));

            fadeInorFadeOutStoryboard.Children.Add(fadeInorFadeOutAnimation);
            fadeInorFadeOutStoryboard.Begin(element);
        }

        /// <summary>
        /// 界面元素渐变动画（淡入之后加淡出动画过度）
        /// </summary>
        /// <param name="element"></param>
        /// <param name="param"></param>
        /// <param name="isFadeInFirst">是否先淡入</param>
        public static void FadeInAndFadeOutAnimation(FrameworkElement element, FadeInAndFadeOutAnimationParam param, bool isFadeInFirst)
        {
            // Chains two opacity storyboards so one runs after the other; each half takes its own
            // min, max, duration and curve from FadeInParam or FadeOutParam, so both must be set.
            Storyboard fadeInStoryboard;
            DoubleAnimationUsingKeyFrames fadeInAnimation;
            KeySpline fadeinKeySpline;

            LinearDoubleKeyFrame linearKeyFrame1;
            SplineDoubleKeyFrame splineKeyFrame;

            fadeInStoryboard = new Storyboard();
            fadeinKeySpline = param.FadeInParam.Bazier ?? new KeySpline(0.33, 0, 0.67, 1);

            fadeInAnimation = new DoubleAnimationUsingKeyFrames();
            fadeInAnimation.Duration = new Duration(param.FadeInParam.Duration);

            linearKeyFrame1 = new LinearDoubleKeyFrame(param.FadeInParam.MinOpacity, KeyTime.FromPercent(0));
            splineKeyFrame = new SplineDoubleKeyFrame(param.FadeInParam.MaxOpacity, KeyTime.FromPercent(1), fadeinKeySpline);
            fadeInAnimation.KeyFrames.Add(linearKeyFrame1);
            fadeInAnimation.KeyFrames.Add(splineKeyFrame);

            Storyboard.SetTargetName(fadeInAnimation, element.Name);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath(Window.OpacityProperty));

            fadeInStoryboard.Children.Add(fadeInAnimation);

            Storyboard fadeOutStoryboard;
            DoubleAnimationUsingKeyFrames fadeOutAnimation;
            KeySpline fadeOutKeySpline;

            LinearDoubleKeyFrame linearKeyFrame2;
            SplineDoubleKeyFrame splineKeyFrame2;

            fadeOutStoryboard = new Storyboard();
            fadeOutKeySpline = param.FadeOutParam.Bazier ?? new KeySpline(0.33, 0, 0.67, 1);

            fadeOutAnimation = new DoubleAnimationUsingKeyFrames();
            fadeOutAnimation.Duration = new Duration(param.FadeOutParam.Duration);

            // The fade-out half runs from FadeOutParam.MaxOpacity down to FadeOutParam.MinOpacity,
            // independent of the fade-in values; with fade-in 0 to 1 and fade-out 1 to 0.2, fading
            // in first leaves the element at 0.2.
            linearKeyFrame2 = new LinearDoubleKeyFrame(param.FadeOutParam.MaxOpacity, KeyTime.FromPercent(0));
            splineKeyFrame2 = new SplineDoubleKeyFrame(param.FadeOutParam.MinOpacity, KeyTime.FromPercent(1), fadeOutKeySpline);
            fadeOutAnimation.KeyFrames.Add(linearKeyFrame2);
            fadeOutAnimation.KeyFrames.Add(splineKeyFrame2);

            Storyboard.SetTargetName(fadeOutAnimation, element.Name);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(Window.OpacityProperty));

            fadeOutStoryboard.Children.Add(fadeOutAnimation);

            // The flag checks make the chain exactly two steps: with isFadeInFirst true, fade-in
            // completion starts fade-out and fade-out completion starts nothing; false swaps the
            // roles. Each half's own callback runs after the next half has already been started.
            fadeInStoryboard.Completed += (sender1, e1) =>
            {
                if (isFadeInFirst)
                {
                    fadeOutStoryboard.Begin(element);
                }
                param.FadeInParam.AnimationCompleted?.Invoke();
            };
            fadeOutStoryboard.Completed += (sender2, e2) =>
            {
                if (!isFadeInFirst)
                {
                    fadeInStoryboard.Begin(element);
                }
                param.FadeOutParam.AnimationCompleted?.Invoke();                
            };

            // Only the first half starts here; the second is started solely by the first half's
            // Completed handler.
            if(isFadeInFirst)
            {
                fadeInStoryboard.Begin(element);
            }
            else
            {
                fadeOutStoryboard.Begin(element);
            }
        }

        /// <summary>
        /// 打开窗口动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="param"></param>
        public static void OpenWindowAnimation(FrameworkElement element, OpenWindowAnimationParam param)
        {            
            // RenderTransformOrigin is relative to the element's bounds, so (0.5, 0.5) scales
            // around the centre and (0, 0) around the top-left corner.
            element.RenderTransformOrigin = param.RenderTransformOrigin;
            ScaleTransform scaleTransform = new ScaleTransform();
            // The scale paths below need a ScaleTransform at RenderTransform.Children[0] before
            // Begin. A transform that is not a TransformGroup is replaced by a new group and
            // dropped.
            if (element.RenderTransform == null || !(element.RenderTransform is TransformGroup))
            {
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Insert(0, scaleTransform);
                element.RenderTransform = transformGroup;
            }
            else
            {
                TransformGroup transformGroup = element.RenderTransform as TransformGroup;
                // An existing group keeps its children; a new ScaleTransform is put in front only
                // when the first child is not already one, so repeated calls reuse the same scale
                // transform rather than stacking more.
                if (!(transformGroup.Children.Count > 0 && transformGroup.Children[0] is ScaleTransform))
                    transformGroup.Children.Insert(0, scaleTransform);
            }

            Storyboard stb = new Storyboard();
            stb.Completed += (sender1, e1) =>
            {
                param.AnimationCompleted?.Invoke();
            };

            double p1 = 0, p2 = 1;

            // Control points (0.30,0,0.1,1) move fast early and settle slowly; the same curve
            // drives scale X, scale Y and opacity so all three stay in step.
            KeySpline spline = new KeySpline(0.30, 0, 0.1, 1);

            DoubleAnimationUsingKeyFrames zoomAnimation1 = new DoubleAnimationUsingKeyFrames();
            zoomAnimation1.Duration = new Duration(param.Duration);
            // Scale runs MinScale to MaxScale on both axes; for example 0.8 to 1 grows the element
            // by a fifth of its size over Duration.
            LinearDoubleKeyFrame linearKeyFrame1 = new LinearDoubleKeyFrame(param.MinScale, KeyTime.FromPercent(p1));
            SplineDoubleKeyFrame splineKeyFrame = new SplineDoubleKeyFrame(param.MaxScale, KeyTime.FromPercent(p2), spline);
            zoomAnimation1.KeyFrames.Add(linearKeyFrame1);
            zoomAnimation1.KeyFrames.Add(splineKeyFrame);

            Storyboard.SetTargetName(zoomAnimation1, element.Name);
            Storyboard.SetTargetProperty(zoomAnimation1, new PropertyPath("RenderTransform.Children[0].ScaleX"));
            stb.Children.Add(zoomAnimation1);

            DoubleAnimationUsingKeyFrames zoomAnimation2 = new DoubleAnimationUsingKeyFrames();
            zoomAnimation2.Duration = new Duration(param.Duration);
            LinearDoubleKeyFrame linearKeyFrame2 = new LinearDoubleKeyFrame(param.MinScale, KeyTime.FromPercent(p1));
            SplineDoubleKeyFrame splineKeyFrame2 = new SplineDoubleKeyFrame(param.MaxScale, KeyTime.FromPercent(p2), spline);
            zoomAnimation2.KeyFrames.Add(linearKeyFrame2);
            zoomAnimation2.KeyFrames.Add(splineKeyFrame2);
            Storyboard.SetTargetName(zoomAnimation2, element.Name);
            Storyboard.SetTargetProperty(zoomAnimation2, new PropertyPath("RenderTransform.Children[0].ScaleY"));
            stb.Children.Add(zoomAnimation2);


            // Opacity runs MinOpacity to MaxOpacity with the same Duration as the scale, so the
            // storyboard's Completed fires once, when all three finish together.
            DoubleAnimationUsingKeyFrames myDoubleAnimation = new DoubleAnimationUsingKeyFrames();
            myDoubleAnimation.Duration = new Duration(param.Duration);

            LinearDoubleKeyFrame linearKeyFrame3 = new LinearDoubleKeyFrame(param.MinOpacity, KeyTime.FromPercent(0));
            SplineDoubleKeyFrame splineKeyFrame3 = new SplineDoubleKeyFrame(param.MaxOpacity, KeyTime.FromPercent(1), spline);
            myDoubleAnimation.KeyFrames.Add(linearKeyFrame3);
            myDoubleAnimation.KeyFrames.Add(splineKeyFrame3);
            Storyboard.SetTargetName(myDoubleAnimation, element.Name);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath(Window.OpacityProperty));
            stb.Children.Add(myDoubleAnimation);

            stb.Begin(element);
        }

        /// <summary>
        /// Settings for one fade; FadeInOrFadeOutAnimation reads MinOpacity and MaxOpacity in
        /// either order depending on its isFadeIn argument.
        /// </summary>
        public class FadeInOrFadeOutAnimationParam
        {
            public double MinOpacity { get; set; }//淡出动画最小值
            public double MaxOpacity { get; set; }//淡出动画最大值
            /// <summary>
            /// Time for the whole transition, which is spent entirely on the single eased move
            /// between the two keyframes.
            /// </summary>
            public TimeSpan Duration { get; set; }
            /// <summary>
            /// Invoked once from the storyboard's Completed event; may be left null.
            /// </summary>
            public Action AnimationCompleted { get; set; }
            /// <summary>
            /// Easing curve for the move to the end value; null selects the default ease-in-out.
            /// </summary>
            public KeySpline Bazier { get; set; }
        }

        /// <summary>
        /// Pair of fade settings for FadeInAndFadeOutAnimation; both must be non-null because their
        /// members are read without checks.
        /// </summary>
        public class FadeInAndFadeOutAnimationParam
        {
            public FadeInOrFadeOutAnimationParam FadeInParam { get; set; }
            public FadeInOrFadeOutAnimationParam FadeOutParam { get; set; }
        }

        /// <summary>
        /// Settings for OpenWindowAnimation; that method fixes its own easing curve, so there is no
        /// spline here.
        /// </summary>
        public class OpenWindowAnimationParam
        {
            public Point RenderTransformOrigin { get; set; }
            /// <summary>
            /// Start and end of a uniform scale; both axes use the same pair.
            /// </summary>
            public double MinScale { get; set; }
            public double MaxScale { get; set; }
            public double MinOpacity { get; set; }
            public double MaxOpacity { get; set; }
            public TimeSpan Duration { get; set; }
            public Action AnimationCompleted { get; set; }
        }

        /// <summary>
        /// Same shape as OpenWindowAnimationParam, but CloseWindowAnimation runs every pair from
        /// its Max down to its Min value.
        /// </summary>
        public class CloseWindowAnimationParam
        {
            public Point RenderTransformOrigin { get; set; }
            public double MinScale { get; set; }
            public double MaxScale { get; set; }
            public double MinOpacity { get; set; }
            public double MaxOpacity { get; set; }
            public TimeSpan Duration { get; set; }
            public Action AnimationCompleted { get; set; }
        }

        /// <summary>
        /// Mirror of OpenWindowAnimation with the same transform setup, curve and duration, but
        /// scale and opacity run from Max to Min; with MaxScale 1 and MinScale 0.8 the element
        /// shrinks by a fifth while fading.
        /// </summary>
        public static void CloseWindowAnimation(FrameworkElement element, CloseWindowAnimationParam param)
        {
            element.RenderTransformOrigin = param.RenderTransformOrigin;
            ScaleTransform scaleTransform = new ScaleTransform();
            if (element.RenderTransform == null || !(element.RenderTransform is TransformGroup))
            {
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Insert(0, scaleTransform);
                element.RenderTransform = transformGroup;
            }
            else
            {
                TransformGroup transformGroup = element.RenderTransform as TransformGroup;
                if (!(transformGroup.Children.Count > 0 && transformGroup.Children[0] is ScaleTransform))
                    transformGroup.Children.Insert(0, scaleTransform);
            }

            Storyboard stb = new Storyboard();


            // Under the default HoldEnd fill the element stays at MinScale and MinOpacity after
            // completion until the animation is removed.
            stb.Completed += (sender1, e1) =>
            {
                param.AnimationCompleted?.Invoke();
            };

            double p1 = 0, p2 = 1;

            KeySpline spline = new KeySpline(0.30, 0, 0.1, 1);

            DoubleAnimationUsingKeyFrames zoomAnimation1 = new DoubleAnimationUsingKeyFrames();
            zoomAnimation1.Duration = new Duration(param.Duration);
            LinearDoubleKeyFrame linearKeyFrame1 = new LinearDoubleKeyFrame(param.MaxScale, KeyTime.FromPercent(p1));
            SplineDoubleKeyFrame splineKeyFrame = new SplineDoubleKeyFrame(param.MinScale, KeyTime.FromPercent(p2), spline);
            zoomAnimation1.KeyFrames.Add(linearKeyFrame1);
            zoomAnimation1.KeyFrames.Add(splineKeyFrame);

            Storyboard.SetTargetName(zoomAnimation1, element.Name);
            Storyboard.SetTargetProperty(zoomAnimation1, new PropertyPath("RenderTransform.Children[0].ScaleX"));
            stb.Children.Add(zoomAnimation1);

            DoubleAnimationUsingKeyFrames zoomAnimation2 = new DoubleAnimationUsingKeyFrames();
            zoomAnimation2.Duration = new Duration(param.Duration);
            LinearDoubleKeyFrame linearKeyFrame2 = new LinearDoubleKeyFrame(param.MaxScale, KeyTime.FromPercent(p1));
            SplineDoubleKeyFrame splineKeyFrame2 = new SplineDoubleKeyFrame(param.MinScale, KeyTime.FromPercent(p2), spline);
            zoomAnimation2.KeyFrames.Add(linearKeyFrame2);
            zoomAnimation2.KeyFrames.Add(splineKeyFrame2);


            Storyboard.SetTargetName(zoomAnimation2, element.Name);
            Storyboard.SetTargetProperty(zoomAnimation2, new PropertyPath("RenderTransform.Children[0].ScaleY"));
            stb.Children.Add(zoomAnimation2);


            
            DoubleAnimationUsingKeyFrames myDoubleAnimation = new DoubleAnimationUsingKeyFrames();
            myDoubleAnimation.Duration = new Duration(param.Duration);

            LinearDoubleKeyFrame linearKeyFrame3 = new LinearDoubleKeyFrame(param.MaxOpacity, KeyTime.FromPercent(p1));
            SplineDoubleKeyFrame splineKeyFrame3 = new SplineDoubleKeyFrame(param.MinOpacity, KeyTime.FromPercent(p2), spline);
            myDoubleAnimation.KeyFrames.Add(linearKeyFrame3);
            myDoubleAnimation.KeyFrames.Add(splineKeyFrame3);
            Storyboard.SetTargetName(myDoubleAnimation, element.Name);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath(Window.OpacityProperty));
            stb.Children.Add(myDoubleAnimation);

            stb.Begin(element);
        }

        /// <summary>
        /// 改变窗体打开方式
        /// </summary>
        /// <param name="element"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="maxScale"></param>
        /// <param name="complateHandler"></param>
        public static void OpenWindowWithAnimation(FrameworkElement element, double centerX = 0, double centerY = 0, double maxScale = 1.0, EventHandler complateHandler = null)
        {
            // A new group is built only when the element lacks a TransformGroup whose first child
            // is a ScaleTransform; otherwise the existing scale transform is reused and centerX
            // and centerY are not applied.
            if (!(element.RenderTransform != null && element.RenderTransform is TransformGroup && ((TransformGroup)element.RenderTransform).Children[0] is ScaleTransform))
            {
                ScaleTransform scaleTransform = new ScaleTransform();
                // Starting at scale 0 keeps the element invisible until the animation's first
                // frame instead of showing it at full size.
                scaleTransform.ScaleX = 0;
                // CenterX and CenterY are offsets in the element's own coordinate units, not
                // fractions of its size like RenderTransformOrigin.
                scaleTransform.CenterX = centerX;
                scaleTransform.ScaleY = 0;
                scaleTransform.CenterY = centerY;
                TransformGroup transformGroup = new TransformGroup();
                // 根据手册上的描述，TransformGroup是按“顺序”来应用Transformation的。
                transformGroup.Children.Insert(0, scaleTransform);
                element.RenderTransform = transformGroup;
            }

            Storyboard stb = new Storyboard();
            DoubleAnimation animationScaleX = new DoubleAnimation();
            // Plain From/To animations without easing: both axes grow linearly from 0 to maxScale
            // in half a second.
            animationScaleX.From = 0;
            animationScaleX.To = maxScale;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleX"));
            stb.Children.Add(animationScaleX);

            // The variable is reused for the Y axis; the X animation already added to the
            // storyboard is not affected.
            animationScaleX = new DoubleAnimation();
            animationScaleX.From = 0;
            animationScaleX.To = maxScale;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleY"));
            stb.Children.Add(animationScaleX);

            // The handler is attached straight to the storyboard's Completed event, so its sender
            // is the storyboard's clock, not the element.
            if (complateHandler != null)
            {
                stb.Completed += complateHandler;
            }

            stb.Begin(element);
        }

        /// <summary>
        /// 改变窗体关闭方式
        /// </summary>
        /// <param name="element"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="complateHandler"></param>
        public static void CloseWindowWithAnimation(FrameworkElement element, double centerX = 0, double centerY = 0, EventHandler complateHandler = null)
        {
            // As in the open variant, centerX and centerY apply only when a new group is built;
            // the new ScaleTransform keeps its default scale 1, matching the From value below.
            if (!(element.RenderTransform != null && element.RenderTransform is TransformGroup && ((TransformGroup)element.RenderTransform).Children[0] is ScaleTransform))
            {
                ScaleTransform scaleTransform = new ScaleTransform();
                scaleTransform.CenterX = centerX;
                scaleTransform.CenterY = centerY;
                TransformGroup transformGroup = new TransformGroup();
                // 根据手册上的描述，TransformGroup是按“顺序”来应用Transformation的。
                transformGroup.Children.Insert(0, scaleTransform);
                element.RenderTransform = transformGroup;
            }

            Storyboard stb = new Storyboard();
            DoubleAnimation animationScaleX = new DoubleAnimation();
            // Both axes shrink linearly from 1 to 0.2 in 0.2 seconds; the element never reaches
            // zero and, under HoldEnd, stays at 0.2 after completion.
            animationScaleX.From = 1;
            animationScaleX.To = 0.2;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleX"));
            stb.Children.Add(animationScaleX);

            animationScaleX = new DoubleAnimation();
            animationScaleX.From = 1;
            animationScaleX.To = 0.2;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleY"));
            stb.Children.Add(animationScaleX);

            if (complateHandler != null)
            {
                stb.Completed += complateHandler;
            }

            stb.Begin(element);
        }
        /// <summary>
        /// 改变位置动画
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="element"></param>
        /// <param name="compHandler"></param>
        public static void ChangeTopAni(double from, double to, Window element , EventHandler compHandler)
        {
           // Hit testing is off during the 300 ms move so the window ignores mouse input
           // mid-flight; the Completed handler turns it back on.
           element.IsHitTestVisible = false;
            // Passing null removes any animation still applied to Top before the new one starts.
            element.BeginAnimation(Window.TopProperty, null);
            DoubleAnimation TopAni = new DoubleAnimation(from, to , TimeSpan.FromMilliseconds(300));
            // The first 10 percent of the time speeds up and the last 50 percent slows down, with
            // steady speed in the 40 percent between: 30 ms, 120 ms and 150 ms of the 300 ms.
            TopAni.AccelerationRatio = 0.1;
            TopAni.DecelerationRatio = 0.5;
            TopAni.Completed += (s, e) =>
            {
                element.IsHitTestVisible = true;
                // compHandler is called without a null check, so callers must pass one.
                compHandler(s, e);
            };
            element.BeginAnimation(Window.TopProperty, TopAni);
        }


        /// <summary>
        /// Horizontal counterpart of ChangeTopAni: 300 ms from from to to with the same speed
        /// profile, hit testing off until completion, and a non-null compHandler required.
        /// </summary>
        public static void ChangeLeftAni(double from, double to, Window element, EventHandler compHandler)
        {
            element.IsHitTestVisible = false;
            DoubleAnimation LeftAni = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(300));
            LeftAni.AutoReverse = false;
            LeftAni.AccelerationRatio = 0.1;
            LeftAni.DecelerationRatio = 0.5;
            LeftAni.Completed += (s, e) =>
            {
                element.IsHitTestVisible = true;
                compHandler(s, e);
            };
            // With the default SnapshotAndReplace handoff this replaces any Left animation already
            // running on the window.
            element.BeginAnimation(Window.LeftProperty, LeftAni);
        }


        /// <summary>
        /// Resizes and moves the element over half a second with one storyboard of width, height,
        /// top and left animations bound to the element object itself, so no name lookup is needed.
        /// </summary>
        public static void ChangeWidthHeight(double Hfrom, double Hto, double Wfrom, double Wto, FrameworkElement element, EventHandler compHandler)
        {
            element.IsHitTestVisible = false;
            // Clears any Width animation applied directly with BeginAnimation before the
            // storyboard takes over.
            element.BeginAnimation(FrameworkElement.WidthProperty, null);
            Storyboard sb = new Storyboard();
            DoubleAnimation DWidth = new DoubleAnimation();
            DoubleAnimation DHeight = new DoubleAnimation();
            // Top and Left get only a duration, with no From, To or By; their path strings resolve
            // against element, which needs Top and Left properties as a Window has.
            DoubleAnimation DTop = new DoubleAnimation();
            DoubleAnimation DLeft = new DoubleAnimation();
            DTop.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            DLeft.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            Storyboard.SetTarget(DLeft, element);
            Storyboard.SetTargetProperty(DLeft, new PropertyPath("Left"));
            sb.Children.Add(DLeft);
            Storyboard.SetTarget(DTop, element);
            Storyboard.SetTargetProperty(DTop, new PropertyPath("Top"));
            sb.Children.Add(DTop);
            // When ConstDefine.IsHighOpen is true, width goes Wfrom to Wto and height Hfrom to
            // Hto; when false the targets are crossed: with Wfrom 300, Hfrom 500, Wto 400, Hto
            // 600, width ends at 600 and height at 400.
            if (ConstDefine.IsHighOpen)
            {
                DWidth.From = Wfrom;
                DWidth.To = Wto;
                DHeight.From = Hfrom;
                DHeight.To = Hto;
            }
            else
            {
                DWidth.From = Wfrom;
                DWidth.To = Hto;
                DHeight.From = Hfrom;
                DHeight.To = Wto;
            }
            DWidth.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            DHeight.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            Storyboard.SetTarget(DWidth, element);
            Storyboard.SetTargetProperty(DWidth, new PropertyPath("Width"));
            sb.Children.Add(DWidth);
            Storyboard.SetTarget(DHeight, element);
            Storyboard.SetTargetProperty(DHeight, new PropertyPath("Height"));
            sb.Children.Add(DHeight);
            sb.Completed += (s, e) =>
            {
                // Hit testing resumes before compHandler runs; compHandler must be non-null, as it
                // is invoked directly.
                element.IsHitTestVisible = true;
                compHandler(s, e);
            };

            // Begin needs no containing object here because every target was set by reference with
            // SetTarget.
            sb.Begin();
        }

        /// <summary>
        /// 改变窗体关闭方式
        /// 通知窗口
        /// </summary>
        /// <param name="element"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="complateHandler"></param>
        public static void CloseNotifyWindowWithAnimation(FrameworkElement element, double centerX = 0, double centerY = 0, EventHandler complateHandler = null)
        {
            // Same transform preparation as the other close method; centerX and centerY apply only
            // when a new group is built.
            if (!(element.RenderTransform != null && element.RenderTransform is TransformGroup && ((TransformGroup)element.RenderTransform).Children[0] is ScaleTransform))
            {
                ScaleTransform scaleTransform = new ScaleTransform();
                scaleTransform.CenterX = centerX;
                scaleTransform.CenterY = centerY;
                TransformGroup transformGroup = new TransformGroup();
                // 根据手册上的描述，TransformGroup是按“顺序”来应用Transformation的。
                transformGroup.Children.Insert(0, scaleTransform);
                element.RenderTransform = transformGroup;
            }

            Storyboard stb = new Storyboard();
            // Both axes shrink linearly from 1 to 0.8 over 0.267 seconds, the same duration as the
            // fade, so all three finish together.
            DoubleAnimation animationScaleX = new DoubleAnimation();
            animationScaleX.From = 1;
            animationScaleX.To = 0.8;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.267));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleX"));
            stb.Children.Add(animationScaleX);

            animationScaleX = new DoubleAnimation();
            animationScaleX.From = 1;
            animationScaleX.To = 0.8;
            animationScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.267));
            Storyboard.SetTargetName(animationScaleX, element.Name);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath("RenderTransform.Children[0].ScaleY"));
            stb.Children.Add(animationScaleX);

            DoubleAnimation opacityAnimation = new DoubleAnimation();
            // The fade starts from the element's current effective opacity, so an element already
            // partly faded does not jump back to full opacity first.
            opacityAnimation.From = element.Opacity;
            opacityAnimation.To = 0;
            opacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.267));
            Storyboard.SetTargetName(opacityAnimation, element.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            stb.Children.Add(opacityAnimation);

            if (complateHandler != null)
            {
                // Under HoldEnd the element stays transparent at scale 0.8 once finished, whether
                // or not a handler was given.
                stb.Completed += complateHandler;
            }

            stb.Begin(element);
        }
    }
}
