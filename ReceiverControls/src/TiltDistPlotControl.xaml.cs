/*
 * Draws a receiver's tilt offset on a chart as a line from the origin and shows the offset
 * components as text. On construction it builds one color gradient, passes it to
 * TiltToColorConverter and fills the legend from it. While the control is loaded it listens to its
 * TiltInfoViewModel data context. Each "TiltInfo" change is handled on the UI thread, where the
 * series, the axis ranges and the text fields are refreshed from the model's GetEnu array.
 */
using C1.WPF.C1Chart;
using Controllers.ViewModels;
using ReceiverControls.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReceiverControls
{
    /// <summary>
    /// Логика взаимодействия для TiltDistPlotControl.xaml
    /// </summary>
    public partial class TiltDistPlotControl : UserControl
    {
        public TiltDistPlotControl()
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            //Формируем список цветов для плавного градиента
            List<Color> ColorList = new List<Color>();
            // Four segments of 3, 3, 3 and 2 colors give 11 entries. Segments share no endpoints,
            // so Aqua is followed directly by YellowGreen.
            ColorList.AddRange(GetColorGradient(Colors.Blue, Colors.Aqua, 3));
            ColorList.AddRange(GetColorGradient(Colors.YellowGreen, Colors.LightGreen, 3));
            ColorList.AddRange(GetColorGradient(Colors.GreenYellow, Colors.Yellow, 3));
            ColorList.AddRange(GetColorGradient(Colors.LightPink, Colors.LightCoral, 2));
            // TiltGradient is static, so every instance of this control writes the same array
            // there and the last Init wins.
            TiltToColorConverter.TiltGradient = ColorList.ToArray();

            //Создаем прямоугольники для легенды
            Dictionary<int, SolidColorBrush> legend = new Dictionary<int, SolidColorBrush>();
            for (int i = 0; i < ColorList.Count; i++)
            {
                // Keys step by 5 per color, giving 0, 5, … 50 for the 11 colors.
                legend.Add(i * 5, new SolidColorBrush(ColorList[i]));
            }
            legendCtrl.ItemsSource = legend;
        }

        public static IEnumerable<Color> GetColorGradient(Color from, Color to,
            int totalNumberOfColors)
        {
            // Because the method uses yield, this check runs only when enumeration starts, not at
            // the call itself; AddRange in Init enumerates at once.
            if (totalNumberOfColors < 2)
            {
                throw new ArgumentException("Gradient cannot have less than two colors.", "totalNumberOfColors");
            }

            var A = to.A - from.A;
            var R = to.R - from.R;
            var G = to.G - from.G;
            var B = to.B - from.B;

            // Each step is the channel difference divided by the number of gaps, and it may be
            // negative. Example: Blue to Aqua with 3 colors gives max 2 and a green step of 255 /
            // 2 = 127.5.
            int max = totalNumberOfColors - 1;
            double stepA = A / (double)max;
            double stepR = R / (double)max;
            double stepG = G / (double)max;
            double stepB = B / (double)max;

            // The endpoints are yielded unchanged and only the max - 1 inner colors are computed,
            // so a count of 2 yields just from and to.
            yield return from;
            for (int i = 1; i < max; i++)
            {
                yield return Color.FromArgb(Np(from.A, stepA, i),
                    Np(from.R, stepR, i), Np(from.G, stepG, i), Np(from.B, stepB, i));
            }
            yield return to;
        }

        private static byte Np(int fromC, double stepC, int i)
        {
            // Math.Round rounds halves to even by default, so the Blue-to-Aqua middle green of
            // 127.5 becomes 128. The result lies between the two endpoint channels, so the byte
            // cast never wraps.
            return (byte)Math.Round(fromC + (stepC * i));
        }

        /// <summary>
        /// Изменяет свойства плота при изменении положения приемника
        /// </summary>
        private void TiltModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Invoke runs the update synchronously on the control's UI thread, whatever thread
            // raised PropertyChanged.
            Dispatcher.Invoke(() =>
            {
                if (e.PropertyName == "TiltInfo")
                {
                    TiltInfoViewModel model = DataContext as TiltInfoViewModel;
                    if (model != null)
                    {
                        double[] enu = model.GetEnu();
                        if (enu == null)
                        {
                            // A null ENU clears the series and returns before the axes and text
                            // are touched, so the text fields keep their last values.
                            tiltDistDs.XValues = null;
                            tiltDistDs.Values = null;
                            return;
                        }
                        // This is a two-point line from the origin, with enu[1] on the X axis and
                        // enu[0] on the Y axis.
                        tiltDistDs.XValues = new DoubleCollection() { 0, enu[1] };
                        tiltDistDs.Values = new DoubleCollection() { 0, enu[0] };

                        //Изменяем ширину плота
                        var dist = Math.Abs(enu[1]);
                        // Each axis snaps to a symmetric range of ±0.2, ±0.5 or ±2, chosen by the
                        // absolute component. For example, enu[1] = -0.3 gives dist 0.3 and an X
                        // range of -0.5 to 0.5.
                        if (dist < 0.2)
                        {
                            xAxis.Min = -0.2;
                            xAxis.Max = 0.2;
                        }
                        else if (dist < 0.5)
                        {
                            xAxis.Min = -0.5;
                            xAxis.Max = 0.5;
                        }
                        else // >= 0.5
                        {
                            xAxis.Min = -2;
                            xAxis.Max = 2;
                        }
                        //Изменяем высоту плота
                        dist = Math.Abs(enu[0]);
                        if (dist < 0.2)
                        {
                            yAxis.Min = -0.2;
                            yAxis.Max = 0.2;
                        }
                        else if (dist < 0.5)
                        {
                            yAxis.Min = -0.5;
                            yAxis.Max = 0.5;
                        }
                        else // >= 0.5
                        {
                            yAxis.Min = -2;
                            yAxis.Max = 2;
                        }
                        //Меняем значения в ENU
                        dEText.Text = enu[0].ToString("0.000000", CultureInfo.InvariantCulture);
                        dNText.Text = enu[1].ToString("0.000000", CultureInfo.InvariantCulture);
                        dUpText.Text = enu[2].ToString("0.0000", CultureInfo.InvariantCulture);
                        if (model.TiltParams != null)
                        {
                            dUpPoleText.Text = (enu[2] - model.TiltParams.PoleHeight).ToString("0.0000", CultureInfo.InvariantCulture);
                        }
                    }
                }
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TiltInfoViewModel model = DataContext as TiltInfoViewModel;
            if (model != null)
            {
                // The handler is attached only if the data context is already a TiltInfoViewModel
                // when Loaded fires.
                model.PropertyChanged += TiltModel_PropertyChanged;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TiltInfoViewModel model = DataContext as TiltInfoViewModel;
            if (model != null)
            {
                // Detaching on unload stops the model's event from keeping a reference to this
                // control and updating it while it is off screen.
                model.PropertyChanged -= TiltModel_PropertyChanged;
            }
        }
    }
}
