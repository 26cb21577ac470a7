/*
 * Builds a WPF frame animation that swaps a numbered sequence of themed PNG resources into a
 * shape's Fill, and later releases those images. FreeStoryboard is the counterpart of
 * CreateStoryboard and expects the discrete key frames it adds.
 */
using Commonlib;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Slogan.Dll
{
    public class StoryBoardHelper
    {
        /// <summary>
        /// 当前主题图片资源加载  
        /// </summary>
        public static Storyboard CreateStoryboard(int piccount, string picformat, int splitTime, UIElement control, bool forEver = true, int startIndex = 0)
        {
            Storyboard story = new Storyboard();
            ObjectAnimationUsingKeyFrames MyObjAnimation = new ObjectAnimationUsingKeyFrames();
            for (int index = 0; index < piccount; index++)
            {
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // Frame name is theme, format prefix, then index padded to five digits; with
                    // startIndex 3 the first frame ends in 00003.png.
                    bmp.UriSource = new Uri($"pack://application:,,,/Static/res/{AppConfigDefined.ThemeName}{picformat}{(index + startIndex).ToString("D5")}.png");
                    bmp.CacheOption = BitmapCacheOption.None;
                    bmp.EndInit();
                    // Freezing makes the bitmap unmodifiable and usable from other threads.
                    bmp.Freeze();
                    ImageBrush brush = new ImageBrush(bmp);
                    bmp = null;
                    DiscreteObjectKeyFrame MyDiscObjectKeyFrame = new DiscreteObjectKeyFrame();
                    // Frame n appears at n times splitTime ms; with 40, the third frame starts at
                    // 80 ms. A frame that fails to load is skipped, so the prior image stays until
                    // the next key time.
                    MyDiscObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(index * splitTime));
                    MyDiscObjectKeyFrame.Value = brush;
                    MyObjAnimation.KeyFrames.Add(MyDiscObjectKeyFrame);
                    brush = null;
                }
                catch (System.Exception oe)
                {
                    Console.WriteLine(oe.Message);
                }
            }
            // The target must carry the Fill property Rectangle exposes for the animation to
            // apply.
            Storyboard.SetTargetProperty(MyObjAnimation, new PropertyPath("(Rectangle.Fill)"));
            Storyboard.SetTarget(MyObjAnimation, control);
            story.Children.Add(MyObjAnimation);
            // Without forEver the animation plays once.
            if (forEver)
            {
                story.RepeatBehavior = RepeatBehavior.Forever;
            }
            return story;
        }
        /// <summary>
        /// 图片资源释放
        /// </summary>
        public static void FreeStoryboard(Storyboard sb)
        {
            for (int i = 0; i < sb.Children.Count(); i++)
            {
                object image = sb.Children[i];
                if (image is ObjectAnimationUsingKeyFrames)
                {
                    ObjectAnimationUsingKeyFrames picture;
                    picture = image as ObjectAnimationUsingKeyFrames;
                    if (picture != null)
                    {
                        for (int icount = 0; icount < picture.KeyFrames.Count; icount++)
                        {
                            DiscreteObjectKeyFrame tempOne;
                            // This cast expects discrete object key frames as CreateStoryboard
                            // adds; another frame type would throw.
                            tempOne = (DiscreteObjectKeyFrame)(object)picture.KeyFrames[icount];
                            tempOne.Value = null;
                            tempOne = null;
                        }
                    }
                    picture.KeyFrames.Clear();
                    picture = null;
                }
            }
            sb.Children.Clear();
            // Forces collection after dropping the brush references so the images can be reclaimed
            // now instead of at the next automatic collection.
            GC.Collect();
            GC.Collect();
        }
    }
}
