/*
 * Builds a plot model from linear axes that the caller supplies. FormatAxes replaces all axes with
 * the given pair, stores them in the base model's fields and subscribes the base change handlers.
 * The constructor calls FormatAxes once.
 */
using OxyPlot.Axes;

namespace BeldeVel.Core.NETStandard.Graphing;

public class HHCustomOxyPlotModel : HHOxyPlotModel
{
    public HHCustomOxyPlotModel(LinearAxis xAxis, LinearAxis yAxis, bool showToolTip = true, eToolTipMouseAction toolTipAction = eToolTipMouseAction.RightClick, double annotationOffset=0.5) : base(showToolTip, toolTipAction, annotationOffset)
    {
        FormatAxes(xAxis, yAxis);
    }

    public virtual void FormatAxes(LinearAxis xAxis, LinearAxis yAxis)
    {
        Axes.Clear();
        _xAxis = xAxis;
        _yAxis = yAxis;

        Axes.Add(_xAxis);
        Axes.Add(_yAxis);
        _xAxis.AxisChanged += XAxis_AxisChanged;
        _yAxis.AxisChanged += YAxis_AxisChanged;

    }
}
