/// <summary>
/// Names the two seasons a value can take: summer and winter.
/// </summary>
public enum SeasonEnum
{
    SUMMER,
    WINTER
}
