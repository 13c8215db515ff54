/*
 * Extends OxyPlot's line series. It exposes the computed points and lets the tracker be switched
 * off. It draws a legend sample made of a line and a centred marker, and it can draw markers on
 * only every nth point. The update event is raised only when a caller invokes OnSeriesUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Series;

namespace BeldeVel.Core.NETStandard.Graphing;

public class HHOxyLineSeries : LineSeries
{
    public List<DataPoint> ActualPointsPublic => ActualPoints;

    public event EventHandler HHOxyLineSeriesUpdated;

    public bool IsTrackerDisabled { get; set; }

    public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
    {
        // Reports no hit when tracking is disabled or when the base lookup throws.
        if (IsTrackerDisabled) return null;
        try
        {
            return base.GetNearestPoint(point, interpolate);
        }
        catch (Exception)
        {
            //DO NOTTHING!
        }

        return null;
    }

    public override void RenderLegend(IRenderContext rc, OxyRect legendBox)
    {
        var xmid = (legendBox.Left + legendBox.Right) / 2;
        var ymid = (legendBox.Top + legendBox.Bottom) / 2;

        var pts = new[] {new ScreenPoint(legendBox.Left, ymid), new ScreenPoint(legendBox.Right, ymid)};

        // Draws the sample line horizontally through the centre of the legend box unless LineStyle
        // is None.
        if (LineStyle != LineStyle.None)
            rc.DrawLine(pts, GetSelectableColor(ActualColor), StrokeThickness, EdgeRenderingMode, ActualDashArray);

        var midpt = new ScreenPoint(xmid, ymid);

        rc.DrawMarker(midpt, MarkerType, MarkerOutline, MarkerSize, ActualMarkerFill, MarkerStroke,
            MarkerStrokeThickness, EdgeRenderingMode);
    }

    public int MarkerInterval { get; set; } = 1;


    public void OnSeriesUpdated()
    {
        HHOxyLineSeriesUpdated?.Invoke(this, new EventArgs());
    }

    protected override void RenderLineAndMarkers(IRenderContext rc, IList<ScreenPoint> pointsToRender)
    {
        var pointsSource = pointsToRender;
        if (InterpolationAlgorithm != null)
        {
            var pts = ScreenPointHelper.ResamplePoints(pointsToRender, MinimumSegmentLength);
            // Smoothing first resamples to drop points closer together than MinimumSegmentLength,
            // then builds an open spline with tension 0.25. Only the line uses these points;
            // markers stay on the original points.
            pointsSource = InterpolationAlgorithm.CreateSpline(pts, false, 0.25);
        }

        if (StrokeThickness > 0 && ActualLineStyle != LineStyle.None) RenderLine(rc, pointsSource);

        if (MarkerType == MarkerType.None) return;
        ScreenPoint dp;
        if (MarkerResolution <= 0) dp = new ScreenPoint();
        else
            dp = this.Transform(MinX, MinY);

        if (MarkerInterval > 1)
            rc.DrawMarkers(
                pointsToRender.Where((x, i) => i % MarkerInterval == 0)
                    .ToList(),
                MarkerType,
                MarkerOutline,
                [MarkerSize],
                ActualMarkerFill,
                MarkerStroke,
                MarkerStrokeThickness,
                EdgeRenderingMode,
                MarkerResolution, dp);
        else
            rc.DrawMarkers(pointsToRender,
                MarkerType,
                MarkerOutline,
                [MarkerSize],
                ActualMarkerFill,
                MarkerStroke,
                MarkerStrokeThickness,
                EdgeRenderingMode,
                MarkerResolution, dp);
    }
}
