/*
 * Extension methods that fade a WPF element's Opacity in or out by building a one-animation
 * Storyboard aimed at the target, attaching the caller's Completed handler and starting it; each
 * call makes its own Storyboard, so calls share no state.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Intel.Alrovel.Theme.Extensions
{
    public static class ControlAnimationExtensionMethods
    {
        /// <summary>
        /// This method is use to have a smooth transapernt appearing animation on a DependencyObject.
        /// </summary>
        /// <param name="targetControl"> the control(instance of DependencyObject object) object to be animated.</param>
        /// <param name="CompletedCallback">Call back function pointer name.</param>
        /// <param name="Seconds">time to complete animation.</param>
        public static void FadeIn(this DependencyObject targetControl, EventHandler CompletedCallback, double Seconds)
        {
            // Opacity starts from 0 on every call, so an already visible element jumps to
            // transparent before rising to 1 over Seconds.
            DoubleAnimation fadeIn = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(Seconds)));
            Storyboard.SetTarget(fadeIn, targetControl);
            Storyboard.SetTargetProperty(fadeIn, new PropertyPath(UIElement.OpacityProperty));

            Storyboard FadeInAnimation = new Storyboard { Children = { fadeIn } };
            // Attached before Begin so the handler runs when the animation ends; the default fill
            // behavior keeps the final opacity.
            FadeInAnimation.Completed += CompletedCallback;
            FadeInAnimation.Begin();
        }

        public static void FadeOut(this DependencyObject targetControl, EventHandler CompletedCallback, double Seconds, bool fadeImmediately)
        {
            DoubleAnimationUsingKeyFrames fadeOut = new DoubleAnimationUsingKeyFrames();

            if (fadeImmediately)
            {
                // A single key frame interpolates linearly from the current opacity to 0 over
                // Seconds.
                fadeOut.KeyFrames.Add(
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(Seconds))));
            }
            else
            {
                // The first frame brings opacity to 1 by Seconds and the second to 0 one second
                // later; with Seconds = 2 the element is opaque at 2s and transparent at 3s.
                fadeOut.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(Seconds))));
                fadeOut.KeyFrames.Add(
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(Seconds + 1))));
            }

            Storyboard.SetTarget(fadeOut, targetControl);
            Storyboard.SetTargetProperty(fadeOut, new PropertyPath(UIElement.OpacityProperty));

            Storyboard FadeOutAnimation = new Storyboard { Children = { fadeOut } };

            FadeOutAnimation.Completed += CompletedCallback;
            FadeOutAnimation.Begin();
        }
    }
}
