// Stand-in for the LiveCharts.Wpf library (no registry here serves it): a small replacement with only
// the members that the program calls. CartesianChart draws the first series as a polyline.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts
{
    public class SeriesCollection : Collection<Wpf.LineSeries>
    {
    }

    public class ChartValues<T> : ObservableCollection<T>
    {
    }
}

namespace LiveCharts.Wpf
{
    public class LineSeries
    {
        public string Title { get; set; }
        public double LineSmoothness { get; set; }
        public Geometry PointGeometry { get; set; }
        public IList Values { get; set; }
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register("Labels", typeof(IList<string>), typeof(Axis));

        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }
    }

    public class CartesianChart : FrameworkElement
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(SeriesCollection), typeof(CartesianChart),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, series_changed));

        private INotifyCollectionChanged watched_values;

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public List<Axis> AxisX { get; } = new List<Axis>();

        public bool DisableAnimations { get; set; }

        /// <summary>
        /// Only the first series' Values collection is watched, and it is re-hooked only when
        /// Series itself is replaced. New values in any other series never redraw here, whereas
        /// LiveCharts updates every series.
        /// </summary>
        private static void series_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CartesianChart chart = (CartesianChart)d;
            if (chart.watched_values != null)
                chart.watched_values.CollectionChanged -= chart.values_changed;
            chart.watched_values = chart.first_values() as INotifyCollectionChanged;
            if (chart.watched_values != null)
                chart.watched_values.CollectionChanged += chart.values_changed;
        }

        private void values_changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private IList first_values()
        {
            return Series != null && Series.Count > 0 ? Series[0].Values : null;
        }

        /// <summary>
        /// Only the first series is drawn, as straight segments scaled so its lowest value sits at
        /// the bottom and its highest at the top. Titles, LineSmoothness, PointGeometry, axis
        /// Labels and DisableAnimations have no effect, whereas LiveCharts draws every series with
        /// axes, smoothing and point markers.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            IList values = first_values();
            if (values == null || values.Count == 0)
                return;
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (object v in values)
            {
                double y = System.Convert.ToDouble(v);
                if (y < min) min = y;
                if (y > max) max = y;
            }
            double step = values.Count > 1 ? ActualWidth / (values.Count - 1) : 0;
            StreamGeometry line = new StreamGeometry();
            using (StreamGeometryContext ctx = line.Open())
            {
                for (int i = 0; i < values.Count; i++)
                {
                    double y = System.Convert.ToDouble(values[i]);
                    Point p = new Point(i * step, max > min ? ActualHeight - (y - min) / (max - min) * ActualHeight : ActualHeight / 2);
                    if (i == 0)
                        ctx.BeginFigure(p, false, false);
                    else
                        ctx.LineTo(p, true, false);
                    if (values.Count == 1)
                        dc.DrawEllipse(Brushes.Aqua, null, p, 2, 2);
                }
            }
            dc.DrawGeometry(null, new Pen(Brushes.Aqua, 1), line);
        }
    }
}
