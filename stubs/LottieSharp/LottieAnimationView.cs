// Stand-in for the LottieSharp animation view (LottieSharp.WPF.LottieAnimationView), a renderer that
// no package registry here serves. It keeps the animation source it is given and draws nothing.
using System.Windows;

namespace LottieSharp.WPF
{
    public class LottieAnimationView : FrameworkElement
    {
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register(nameof(FileName), typeof(string), typeof(LottieAnimationView));

        /// <summary>
        /// The animation's source (a pack URI of a Lottie JSON file); null when none was set.
        /// </summary>
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public void StopAnimation()
        {
        }
    }
}
