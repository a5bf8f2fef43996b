/*
 * An animation timeline that lets WPF animate GridLength properties, such as a grid column width.
 * It interpolates linearly between From and To as the clock advances. Only the numeric Value of
 * each end is used, and every result is in pixels. CreateInstanceCore gives Freezable the new
 * instance it needs when cloning.
 */
using System.Windows;
using System.Windows.Media.Animation;

/// <summary>
/// Helper class to allow animation of column grid length
/// </summary>
public class GridLengthAnimation : AnimationTimeline
{
    public override System.Type TargetPropertyType
    {
        get { return typeof(GridLength); }
    }

    protected override System.Windows.Freezable CreateInstanceCore()
    {
        return new GridLengthAnimation();
    }

    public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
        "From",
        typeof(GridLength),
        typeof(GridLengthAnimation)
    );

    public GridLength From
    {
        get { return (GridLength)GetValue(FromProperty); }
        set { SetValue(FromProperty, value); }
    }

    public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
        "To",
        typeof(GridLength),
        typeof(GridLengthAnimation)
    );

    public GridLength To
    {
        get { return (GridLength)GetValue(ToProperty); }
        set { SetValue(ToProperty, value); }
    }

    public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, System.Windows.Media.Animation.AnimationClock animationClock)
    {
        double fromVal = From.Value;
        double toVal = To.Value;

        // CurrentProgress is null when the clock is not active, and GetValueOrDefault then yields
        // 0, which returns From.
        double multiplier = animationClock.CurrentProgress.GetValueOrDefault();

        // For example, From 100, To 300 and progress 0.25 give 100 + 200 × 0.25 = 150 pixels. The
        // default origin and destination values are ignored.
        return new GridLength(fromVal + (toVal - fromVal) * multiplier, GridUnitType.Pixel);
    }
}
