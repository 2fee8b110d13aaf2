/*
 * A slide-in side menu for Xamarin.Forms that covers the page with a half-transparent backdrop and
 * shows or hides an inner panel. Setting ShouldSlide to true, the tap handler, or a mostly
 * horizontal pan that ends left of where it started all lead to AnimatePanel. AnimatePanel opens
 * or closes the panel depending on whether the inner panel is currently visible. The constructor
 * stores the instance in Model.DataModel.SliderMenuDM, and changes to UserName are copied into the
 * SliderItemUser menu title. Exceptions during setup and animation are reported to App Center
 * Crashes and are not rethrown.
 */
using System;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ApprovalCenter
{
    public partial class SliderMenu : ContentView
    {
        /// <summary>
        /// This field is static, so every instance shares it; AnimatePanel points it at this
        /// instance's ViewForSliderMenu on each call.
        /// </summary>
        static StackLayout _panel = new StackLayout();

        static bool _PanelShowing = false;

        static bool PanelShowing
        {
            set { _PanelShowing = value; }
            get { return _PanelShowing; }
        }

        /// <summary>
        /// This is a two-way property with a default of false. AnimatePanel sets it back to false
        /// when closing, so a later assignment of true raises a change again.
        /// </summary>
        public static readonly BindableProperty ShouldSlideProperty = BindableProperty.Create(nameof(ShouldSlide), typeof(bool), typeof(SliderMenu), false, BindingMode.TwoWay);

        public bool ShouldSlide
        {
            get { return (bool)GetValue(ShouldSlideProperty); }
            set { SetValue(ShouldSlideProperty, value); }
        }
        public static readonly BindableProperty UserNameProperty = BindableProperty.Create(nameof(UserName), typeof(string), typeof(SliderMenu), "");

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        /// <summary>
        /// Counts the swipes classified since the current pan started. A leftward swipe opens the
        /// menu only while the count is still zero.
        /// </summary>
        int swipeCount;

        public ICommand SliderMenuCommandReceiver { private set; get; }

        public SliderMenu()
        {
            try
            {
                InitializeComponent();
                SliderMenuCommandReceiver = new Command(p =>
                {
                });

                // The overlay starts hidden, and AnimatePanel makes it visible when opening.
                IsVisible = false;
                Model.DataModel.SliderMenuDM = this;

                var panGesture = new PanGestureRecognizer();
                panGesture.PanUpdated += OnPanUpdated;
                GestureRecognizers.Add(panGesture);
                // The menu is three quarters of the screen width; for example, a 400-wide screen
                // gives 300.
                StackLayoutForSliderMenu_Item.WidthRequest = App.ScreenWidth * 3 / 4;
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Only a change to true starts an animation; assigning false does nothing here.
            if (propertyName == ShouldSlideProperty.PropertyName)
            {
                if (ShouldSlide)
                {
                    Device.BeginInvokeOnMainThread(async () => { await AnimatePanel(); });

                }
            }
            else if (propertyName == UserNameProperty.PropertyName)
            {
                SliderItemUser.MenuTitle = UserName;
            }
        }

        async void SliderMenu_Tapped(object sender, EventArgs e)
        {
            await AnimatePanel();
        }

        void SliderMenuBlackPart_Tapped(object sender, EventArgs e)
        {

        }

        public double X1 { get; set; }

        public double X2 { get; set; }

        public double Y1 { get; set; }

        public double Y2 { get; set; }

        public bool HandlePan(PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Store the current position
                    X1 = e.TotalX;
                    Y1 = e.TotalY;
                    X2 = e.TotalX;
                    Y2 = e.TotalY;
                    swipeCount = 0;
                    return false;
                case GestureStatus.Running:
                    // Handle the pan
                    X2 = e.TotalX;
                    Y2 = e.TotalY;
                    return false;
                case GestureStatus.Completed:
                    // Each delta is start minus end, so a positive deltaX means the finger moved
                    // left. For example, a start of 0 and an end of -120 gives deltaX 120.
                    var deltaX = (X1 - X2);
                    var deltaY = (Y1 - Y2);
                    // A pan that has zero movement on either axis, including a perfectly
                    // horizontal one, returns false without being classified.
                    if (deltaX == 0 || deltaY == 0)
                        return false;
                    var absDeltaX = Math.Abs(deltaX);
                    var absDeltaY = Math.Abs(deltaY);

                    // The larger axis decides the direction. For example, deltaX 120 against
                    // deltaY 15 counts as horizontal.
                    if (absDeltaX > absDeltaY)
                    {
                        if (X1 > X2)
                        {
                            if (swipeCount == 0)
                            {
                                swipeCount++;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await AnimatePanel();
                                });
                            }
                        }
                        else
                        {
                            // A rightward swipe only increments the counter and does not animate.
                            if (swipeCount == 0)
                            {
                                swipeCount++;
                            }
                        }
                    }
                    else
                    {
                        if (Y1 > Y2)
                        {
                            swipeCount++;
                        }
                        else
                        {
                            swipeCount++;
                        }
                    }
                    break;
                default:
                    return false;
            }

            // True is returned only for a Completed pan that got past the zero-delta check.
            return true;
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            HandlePan(e);
        }
        public async System.Threading.Tasks.Task AnimatePanel()
        {
            try
            {
                _panel = ViewForSliderMenu;
                // The direction is taken from the inner panel's visibility: a hidden panel opens
                // and a visible one closes.
                PanelShowing = !_panel.IsVisible;

                if (PanelShowing)
                {
                    // The panel is made transparent before being shown, then moved one width off
                    // to the left and made opaque, all with zero duration. Only after that does it
                    // slide in over 500 ms, so it never flashes at its resting position.
                    await _panel.FadeTo(0, 0);
                    _panel.IsVisible = true;
                    IsVisible = true;

                    await _panel.TranslateTo(-1 * _panel.Width, 0, 0, Easing.CubicOut);
                    await _panel.FadeTo(1, 0);
                    await _panel.TranslateTo(0, 0, 500, Easing.CubicOut);
                }
                else
                {
                    var endX = new Rectangle(_panel.Width, _panel.Y, _panel.Width, _panel.Height);
                    // The panel slides off to the left over 300 ms before it and the backdrop are
                    // hidden. ShouldSlide is then reset so the next true value triggers again.
                    await _panel.TranslateTo(-1 * _panel.Width, 0, 300, Easing.CubicOut);
                    _panel.IsVisible = false;
                    ShouldSlide = false;
                    IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
