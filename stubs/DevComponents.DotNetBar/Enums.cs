/*
 * Stand-in for DevComponents.DotNetBar's style and property-sort enums: the values 007's Designer sets.
 */
namespace DevComponents.DotNetBar;

public enum eDotNetBarStyle
{
    StyleManagerControlled
}

public enum ePropertySort
{
    Categorized,
    Alphabetical,
    CategorizedAlphabetical
}
