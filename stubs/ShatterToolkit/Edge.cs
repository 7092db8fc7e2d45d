// Stands in for the Shatter Toolkit's Edge: named by the project's IHull/EdgeHit, used by nothing else.
public class Edge
{
}
