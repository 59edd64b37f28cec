/// <summary>
/// Five vegetable categories; Bulb is 0, numbered upward in declared order.
/// </summary>
public enum VegetableType
{
    Bulb,
    Grain,
    Fruit,
    Plant,
    Squash,
}
