/*
 * A Slider that labels its track as a millisecond error scale from -10 to +10, drawing those
 * labels itself in OnRender. It also carries a NeedleColor dependency property, which each
 * instance starts as green.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TCRGUI
{
    /// <summary>
    /// Represents an error meter in milliseconds.
    /// </summary>
    public class CErrorMeter : Slider
    {
        #region Public Constructor

        /// <summary>
        /// Create a default instance of this class.
        /// </summary>
        public CErrorMeter()
        {
            // Set per instance because the registration gives no default metadata, so the property
            // would otherwise read as the default Color value.
            NeedleColor = Colors.Green;
        }

        #endregion

        #region Dependency properties

        // Specifies the color of the error meter needle
        private static readonly DependencyProperty NeedleColorProperty;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Register all of the dependency properties with the DependencyProperty system.
        /// </summary>
        static CErrorMeter()
        {
            // Registered without metadata flags, so a change to NeedleColor does not by itself ask
            // for a new layout or render pass.
            NeedleColorProperty = DependencyProperty.Register("NeedleColor", typeof(Color), typeof(CErrorMeter));
        }

        #endregion

        #region Instance properties to access dependency properties

        /// <summary>
        /// Specifies the color of the error meter needle
        /// </summary>
        public Color NeedleColor
        {
            get
            {
                return (Color)GetValue(NeedleColorProperty);
            }

            set
            {
                SetValue(NeedleColorProperty, value);
            }
        }

        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            // All five labels are built anew on every render pass, each in 9-point black Courier
            // New.
            FormattedText minus10Text = new FormattedText("-10", CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, Brushes.Black);
            FormattedText minus5Text = new FormattedText("-5", CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, Brushes.Black);
            FormattedText zeroText = new FormattedText("0", CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, Brushes.Black);
            FormattedText plus5Text = new FormattedText("+5", CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, Brushes.Black);
            FormattedText plus10Text = new FormattedText("+10", CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Courier New"), 9, Brushes.Black);

            // A y of minus half the height puts the top of the text above the control's top edge,
            // so the labels sit over the slider; with ActualHeight 20 they start 10 units up.
            double y = -ActualHeight / 2;

            // The end labels align to the edges and the inner ones center on quarter points: with
            // ActualWidth 200, -5 centers at 50, 0 at 100 and +5 at 150.
            dc.DrawText(minus10Text, new Point(0, y));
            dc.DrawText(minus5Text, new Point(ActualWidth * 0.25 - minus5Text.Width / 2, y));
            dc.DrawText(zeroText, new Point((ActualWidth - zeroText.Width) / 2, y));
            dc.DrawText(plus5Text, new Point(ActualWidth * 0.75 - minus5Text.Width / 2, y));
            dc.DrawText(plus10Text, new Point(ActualWidth - plus10Text.Width, y));
        }

    }
}
