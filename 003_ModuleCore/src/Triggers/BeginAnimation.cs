/*
 * Trigger action that starts the assigned animation when its trigger fires, and does nothing when
 * none is set.
 */
namespace Module.Core.Triggers
{
    using Module.Core.Animations.Base;
    using System;
    using Xamarin.Forms;

    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }
        /// <summary>
        /// Invoke is async void, so the trigger never waits for the animation to finish.
        /// </summary>
        protected override async void Invoke(VisualElement sender)
        {
            if(Animation != null)
            {
                await Animation.Begin();
            }
        }
    }
}
