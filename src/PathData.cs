/*
 * Holds a path as a point list with position, spline, reverse and closed flags, read from and
 * written to a small XML format whose points are one comma-separated list of x,y pairs.
 * GetXMLString writes the element names and number format the XML constructor reads, while Clear
 * and Clone reset or copy the whole state.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PathData
{
    public float positionOnPath;
    public bool reverseDir;
    public bool closed;

    public List<Vector3> points = new List<Vector3>();
    public bool spline = true;
    
    public PathData()
    {
    }

    public PathData(XmlNodeList xmlNodes)
    {
        // A null list leaves the defaults: no points, position 0 and spline on.
        if (xmlNodes == null)
        {
            return;
        }
        
        foreach (XmlNode node in xmlNodes)
        {
            string nodeName = node.Name;
            
            switch (nodeName)
            {
                case "ps":
                    string pt = node.InnerText;
                    
                    if (pt != string.Empty)
                    {
                        // Values are read in x,y pairs, so "1,2,3.5,-1" gives (1,2,0) and
                        // (3.5,-1,0); an odd count makes the last sa[i + 1] read go past the array
                        // and throw.
                        string[] sa = pt.Split(new char[] {','});
                        
                        for (int i = 0; i < sa.Length; i += 2)
                        {
                            points.Add(new Vector3(float.Parse(sa[i], CultureInfo.InvariantCulture), float.Parse(sa[i + 1], CultureInfo.InvariantCulture), 0f));
                        }
                    }
                    
                    break;
                    
                case "p":
                    positionOnPath = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
                    
                case "s":
                    // Flags are true only for the exact text "1"; any other text gives false.
                    spline = (node.InnerText == "1");
                    break;
                    
                case "r":
                    reverseDir = (node.InnerText == "1");
                    break;
                    
                case "c":
                    closed = (node.InnerText == "1");
                    break;
            }
        }
    }
    
    public string GetXMLString()
    {
        string output = "<path>";
        
        output += "<ps>";
        
        for (int i = 0; i < points.Count; i++)
        {
            if (i > 0)
            {
                output += ",";
            }
            
            Vector3 point = points[i];
            // Only x and y are written, so z is lost on a round trip; the invariant culture keeps
            // the dot the parser expects.
            output += point.x.ToString(CultureInfo.InvariantCulture) + "," + point.y.ToString(CultureInfo.InvariantCulture);
        }
        
        output += "</ps>";
        
        output += "<p>" + positionOnPath.ToString(CultureInfo.InvariantCulture) + "</p>";
        output += "<s>" + (spline ? "1" : "0") + "</s>";
        output += "<r>" + (reverseDir ? "1" : "0") + "</r>";
        output += "<c>" + (closed ? "1" : "0") + "</c>";
        
        output += "</path>";
        
        return output;
    }
    
    public void Clear()
    {
        points.Clear();
        
        positionOnPath = 0f;
        // Restores the same defaults as a new instance, with spline back on.
        spline = true;
        reverseDir = false;
        closed = false;
    }
    
    public PathData Clone()
    {
        PathData cloned = new PathData();

        cloned.positionOnPath = positionOnPath;
        cloned.spline = spline;
        cloned.reverseDir = reverseDir;
        cloned.closed = closed;
        // Vector3 is a struct, so the clone gets its own list of copied points and later edits to
        // either path leave the other unchanged.
        cloned.points = new List<Vector3>(points.Count);
        
        for (int i = 0; i < points.Count; i++)
        {
            cloned.points.Add(points[i]);
        }
        
        return cloned;
    }
}
