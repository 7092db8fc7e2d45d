// Stands in for the Shatter Toolkit's ColorMapper: named by the project's IHull/EdgeHit, used by nothing else.
public class ColorMapper
{
}
