/*
 * Hides a floating action button while nested content scrolls down and shows it again when the
 * content scrolls up. The coordinator layout calls OnStartNestedScroll, and then OnNestedScroll
 * for each scroll step. The direction of the scroll is read from the vertical distance the content
 * consumed. A hidden button is left invisible rather than gone.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;

namespace LanraTec.Event.Droid.Behaviors
{
    /// <summary>
    /// The Java class name given here is the name that layout XML must use to attach this behavior.
    /// </summary>
    [Register("br.com.ixtato.lanratec.event.FabScrollBehavior")]
    public class FabScrollBehavior : CoordinatorLayout.Behavior
    {
        /// <summary>
        /// Android calls this (Context, IAttributeSet) constructor when it inflates the behavior
        /// from a layout attribute.
        /// </summary>
        public FabScrollBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Accepting every nested scroll, horizontal ones included, is harmless: those steps report
        /// dyConsumed 0, so OnNestedScroll changes nothing.
        /// </summary>
        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child,
            View directTargetChild, View target, int nestedScrollAxes)
        {
            return true;
        }

        public override void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target,
            int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed)
        {
            base.OnNestedScroll(coordinatorLayout, child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);

            var fabButton = child.JavaCast<FloatingActionButton>();

            // A positive dyConsumed means the content moved toward its end, so the button hides. A
            // negative value shows it again. Zero leaves the button as it is.
            if (dyConsumed > 0 && fabButton.Visibility == ViewStates.Visible)
            {
                fabButton.Hide(new HiddenAsInvisibleListener());
            }
            else if (dyConsumed < 0 && fabButton.Visibility != ViewStates.Visible)
            {
                fabButton.Show();
            }
        }

        /// <summary>
        /// Leaves the hidden button invisible instead of gone, so the coordinator still sends it the nested scrolls that show it again.
        /// </summary>
        class HiddenAsInvisibleListener : FloatingActionButton.OnVisibilityChangedListener
        {
            public override void OnHidden(FloatingActionButton fab)
            {
                base.OnHidden(fab);
                fab.Visibility = ViewStates.Invisible;
            }
        }
    }
}
