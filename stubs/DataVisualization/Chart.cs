// Stand-in for the chart of System.Windows.Forms.DataVisualization: Mono's build of that library
// throws NotImplementedException as soon as a chart area or series is added. It holds only what
// the Data window uses: chart areas stacked one above the other, each with its Y axis limits and
// strip lines, and line series of X/Y points, drawn plainly on screen and on the printed page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { FastLine }
    public enum ChartValueType { Time }
    public enum SerializationContents { All }

    [Serializable]
    public class Grid { public double Interval; public Color LineColor; }

    [Serializable]
    public class LabelStyle { public string Format = ""; }

    [Serializable]
    public class StripLine
    {
        public double Interval, StripWidth, IntervalOffset;
        public Color ForeColor, BackColor, BorderColor;
        public int BorderWidth = 1;
        public string Text = "";
        public StringAlignment TextAlignment, TextLineAlignment;
    }

    [Serializable]
    public class Axis
    {
        public double Maximum = double.NaN, Minimum = double.NaN;
        public bool IsStartedFromZero = true;
        public string Title = "";
        public Grid MajorGrid = new Grid(), MajorTickMark = new Grid();
        public LabelStyle LabelStyle = new LabelStyle();
        public List<StripLine> StripLines = new List<StripLine>();
    }

    [Serializable]
    public class ChartArea
    {
        public string Name = "";
        public Axis AxisX = new Axis(), AxisY = new Axis();
    }

    [Serializable]
    public class DataPoint { public double XValue, YValue; }

    [Serializable]
    public class DataPointCollection : List<DataPoint>
    {
        // The chart that shows these points draws again when they are added or cleared.
        [NonSerialized] internal Chart Chart;
        public void AddXY(double x, double y) { Add(new DataPoint { XValue = x, YValue = y }); if (Chart != null) Chart.Invalidate(); }
        public new void Clear() { base.Clear(); if (Chart != null) Chart.Invalidate(); }
    }

    [Serializable]
    public class Series
    {
        public string Name = "", ChartArea = "", Legend = "";
        public SeriesChartType ChartType;
        public ChartValueType XValueType;
        public Color Color = Color.Empty;
        public DataPointCollection Points = new DataPointCollection();
    }

    public class NamedCollection<T> : List<T>
    {
        Func<T, string> name;
        Action<T> added;
        public NamedCollection(Func<T, string> name, Action<T> added = null) { this.name = name; this.added = added; }
        public new void Add(T item) { base.Add(item); if (added != null) added(item); }
        public T this[string key] { get { return Find(x => name(x) == key); } }
    }

    public class BorderSkin { public Color PageColor; }

    /// <summary>
    /// Copies a chart through a stream: its areas and series.
    /// </summary>
    public class ChartSerializer
    {
        Chart chart;
        public SerializationContents Content;
        internal ChartSerializer(Chart chart) { this.chart = chart; }

        public void Save(Stream stream)
        {
            new BinaryFormatter().Serialize(stream, new object[] { chart.ChartAreas.ToArray(), chart.Series.ToArray() });
        }

        public void Load(Stream stream)
        {
            object[] content = (object[])new BinaryFormatter().Deserialize(stream);
            chart.ChartAreas.Clear();
            chart.ChartAreas.AddRange((ChartArea[])content[0]);
            chart.Series.Clear();
            chart.Series.AddRange((Series[])content[1]);
        }
    }

    public class PrintingManager
    {
        Chart chart;
        internal PrintingManager(Chart chart) { this.chart = chart; }
        public void PrintPaint(Graphics g, Rectangle position) { chart.Draw(g, position); }
    }

    public class Chart : Control, ISupportInitialize
    {
        static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Crimson };
        public NamedCollection<ChartArea> ChartAreas = new NamedCollection<ChartArea>(a => a.Name);
        public NamedCollection<Series> Series;
        public List<string> Titles = new List<string>();
        public BorderSkin BorderSkin = new BorderSkin();
        public ChartSerializer Serializer;
        public PrintingManager Printing;

        public Chart()
        {
            Series = new NamedCollection<Series>(s => s.Name, s => s.Points.Chart = this);
            Serializer = new ChartSerializer(this);
            Printing = new PrintingManager(this);
            DoubleBuffered = true;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public void BeginInit() { }
        public void EndInit() { }

        public void ApplyPaletteColors()
        {
            for (int i = 0; i < Series.Count; i++)
                if (Series[i].Color.IsEmpty)
                    Series[i].Color = Palette[i % Palette.Length];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// Each area gets an equal band: its frame, Y title and limits, strip lines and series.
        /// </summary>
        internal void Draw(Graphics g, Rectangle bounds)
        {
            ApplyPaletteColors();
            for (int a = 0; a < ChartAreas.Count; a++)
            {
                ChartArea area = ChartAreas[a];
                int height = bounds.Height / ChartAreas.Count;
                Rectangle plot = new Rectangle(bounds.Left + 60, bounds.Top + a * height + 8, bounds.Width - 70, height - 24);
                List<Series> series = Series.FindAll(s => s.ChartArea == area.Name);
                double xMin = double.MaxValue, xMax = double.MinValue, yMin = area.AxisY.Minimum, yMax = area.AxisY.Maximum;
                foreach (Series s in series)
                    foreach (DataPoint p in s.Points)
                    {
                        xMin = Math.Min(xMin, p.XValue);
                        xMax = Math.Max(xMax, p.XValue);
                        if (double.IsNaN(area.AxisY.Minimum)) yMin = double.IsNaN(yMin) ? p.YValue : Math.Min(yMin, p.YValue);
                        if (double.IsNaN(area.AxisY.Maximum)) yMax = double.IsNaN(yMax) ? p.YValue : Math.Max(yMax, p.YValue);
                    }
                if (double.IsNaN(yMin) || (area.AxisY.IsStartedFromZero && yMin > 0)) yMin = 0;
                if (double.IsNaN(yMax) || yMax <= yMin) yMax = yMin + 1;
                if (xMax <= xMin) { xMin = 0; xMax = 1; }
                Func<double, double, PointF> at = (x, y) => new PointF(plot.Left + (float)((x - xMin) / (xMax - xMin) * plot.Width), plot.Bottom - (float)((y - yMin) / (yMax - yMin) * plot.Height));
                g.DrawRectangle(Pens.Gray, plot);
                g.DrawString(area.AxisY.Title, Font, Brushes.Black, bounds.Left + 2, plot.Top);
                g.DrawString(yMax.ToString(area.AxisY.LabelStyle.Format), Font, Brushes.Black, bounds.Left + 2, plot.Top + 14);
                g.DrawString(yMin.ToString(area.AxisY.LabelStyle.Format), Font, Brushes.Black, bounds.Left + 2, plot.Bottom - 14);
                foreach (StripLine strip in area.AxisY.StripLines)
                    using (Pen pen = new Pen(strip.BorderColor, strip.BorderWidth))
                    {
                        PointF left = at(xMin, strip.IntervalOffset);
                        g.DrawLine(pen, left, at(xMax, strip.IntervalOffset));
                        g.DrawString(strip.Text, Font, Brushes.Black, left.X + 2, left.Y - 14);
                    }
                // Points beyond the axis limits are cut at the plot's edge.
                g.SetClip(plot);
                foreach (Series s in series)
                    if (s.Points.Count > 1)
                        using (Pen pen = new Pen(s.Color, 2))
                            g.DrawLines(pen, s.Points.ConvertAll(p => at(p.XValue, p.YValue)).ToArray());
                g.ResetClip();
            }
        }
    }
}
