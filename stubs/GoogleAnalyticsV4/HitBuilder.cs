// Stands in for the Google Analytics v4 Unity plugin's hit builders.
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Common part of a hit: custom dimensions and metrics by slot number. T is the concrete builder,
/// so calls can be chained.
/// </summary>
public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<int, string> _customDimensions = new Dictionary<int, string>();
    private readonly Dictionary<int, string> _customMetrics = new Dictionary<int, string>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        _customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    public T SetCustomMetric(int metricNumber, string value)
    {
        _customMetrics[metricNumber] = value;
        return (T)this;
    }

    /// <summary>
    /// The hit's fields as text, for the log.
    /// </summary>
    internal virtual string Describe()
    {
        return "dimensions {" + string.Join(", ", _customDimensions.Select(pair => pair.Key + "=" + pair.Value))
            + "} metrics {" + string.Join(", ", _customMetrics.Select(pair => pair.Key + "=" + pair.Value)) + "}";
    }
}

/// <summary>
/// An event hit: category, action, label.
/// </summary>
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string _category;
    private string _action;
    private string _label;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        _category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        _action = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        _label = eventLabel;
        return this;
    }

    internal override string Describe()
    {
        return _category + " / " + _action + " / " + _label + " " + base.Describe();
    }
}

/// <summary>
/// An exception hit: its description.
/// </summary>
public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
    private string _description;

    public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription)
    {
        _description = exceptionDescription;
        return this;
    }

    internal override string Describe()
    {
        return _description + " " + base.Describe();
    }
}
