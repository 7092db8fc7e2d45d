// Stands in for the Shatter Toolkit's UvMapper: named by the project's IHull/EdgeHit, used by nothing else.
public class UvMapper
{
}
