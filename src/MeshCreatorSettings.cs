/*
 * Holds six mesh dimensions in which -1 means unset, reads them from XML child nodes, writes only
 * the set values back as an XML fragment, and fills unset values from another settings object.
 * Parsing and formatting both use the invariant culture, so a value like 0.5 round-trips with a
 * dot in any locale. Each Merge copies a source value only into a field still at -1, so a partly
 * filled object can take defaults from a fuller one.
 */
using UnityEngine;
using miraTo;

using System;

using System.Xml;
using System.Globalization;

[Serializable]
public class MeshCreatorSettings
{
    // UPPER CUBE
    public float upperHeight = -1;
    public float upperInset = -1;

	// BEVEL CUBE
    public float bevelHeight = -1;
    public float bevelInset = -1;

    public float baseHeight = -1;
    public float cornerBevel = -1;

    public MeshCreatorSettings() {}
    
	public MeshCreatorSettings(MeshCreatorSettings settings)
	{
		this.upperHeight = settings.upperHeight;
		this.upperInset = settings.upperInset;
		this.bevelHeight = settings.bevelHeight;
		this.bevelInset = settings.bevelInset;
        this.baseHeight = settings.baseHeight;
        this.cornerBevel = settings.cornerBevel;
	}
	
	public MeshCreatorSettings(float anUpperHeight, float anUpperInset, float aBevelHeight, float aBevelInset, float aBaseHeight, float aCornerBevel)
	{
		upperHeight = anUpperHeight;
		upperInset = anUpperInset;
		bevelHeight = aBevelHeight;
		bevelInset = aBevelInset;
        baseHeight = aBaseHeight;
        cornerBevel = aCornerBevel;
	}

	/// <summary>
	/// Fields are matched by short tag name; unknown tags are ignored and absent tags leave the
	/// field at -1. float.Parse throws a FormatException on non-numeric text. For example,
	/// &lt;uh&gt;0.5&lt;/uh&gt; sets upperHeight to 0.5.
	/// </summary>
	public MeshCreatorSettings(XmlNodeList xmlNodes)
	{
        foreach (XmlNode node in xmlNodes)
		{
			
			string name = node.Name;
			switch (name)
			{
			case "uh" : 
				upperHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "ui" :
				upperInset = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "bh" :
				bevelHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "bi" :
				bevelInset = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
            case "bs":
                baseHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                break;
            case "cb":
                cornerBevel = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                break;
			};
		}
		
	}

    public string GetXMLString()
    {
        // When every field is unset, this returns an empty string rather than an empty
        // <mesh></mesh> element.
        if (upperHeight == -1 && upperInset == -1 && bevelHeight == -1 && bevelInset == -1 && baseHeight == -1 && cornerBevel == -1)
            return string.Empty;

        // Tags match those the XmlNodeList constructor reads. With only upperHeight = 2 and
        // cornerBevel = 0.1 set, the output is <mesh><uh>2</uh><cb>0.1</cb></mesh>.
        string toadd = "<mesh>";
		if (upperHeight != -1)
			toadd += "<uh>" + upperHeight.ToString(CultureInfo.InvariantCulture) + "</uh>";

		if (upperInset != -1)
			toadd += "<ui>" + upperInset.ToString(CultureInfo.InvariantCulture) + "</ui>";
		
		if (bevelHeight != -1)
			toadd += "<bh>" + bevelHeight.ToString(CultureInfo.InvariantCulture) + "</bh>";
		
		if (bevelInset != -1)
			toadd += "<bi>" + bevelInset.ToString(CultureInfo.InvariantCulture) + "</bi>";

        if (baseHeight != -1)
            toadd += "<bs>" + baseHeight.ToString(CultureInfo.InvariantCulture) + "</bs>";

        if (cornerBevel != -1)
            toadd += "<cb>" + cornerBevel.ToString(CultureInfo.InvariantCulture) + "</cb>";

        toadd += "</mesh>";
        return toadd;
    }
    
	/// <summary>
	/// Changes this object in place, and values already set here win. If bevelHeight is -1 and
	/// source.bevelHeight is 3, it becomes 3; if the source is also -1, it stays unset.
	/// </summary>
	public void Merge (MeshCreatorSettings source)
	{
		if (bevelHeight == -1)
			bevelHeight = source.bevelHeight;
		if (bevelInset == -1)
			bevelInset = source.bevelInset;
		if (upperHeight == -1)
			upperHeight = source.upperHeight;
		if (upperInset == -1)
			upperInset = source.upperInset;
        if (baseHeight == -1)
            baseHeight = source.baseHeight;
        if (cornerBevel == -1)
            cornerBevel = source.cornerBevel;
	}
    
	public static MeshCreatorSettings Merge (MeshCreatorSettings target, MeshCreatorSettings source)
	{
		// The static Merge works on a copy made with the copy constructor, so neither target nor
		// source is changed.
		MeshCreatorSettings result = new MeshCreatorSettings(target);
		
		if (result.bevelHeight == -1)
			result.bevelHeight = source.bevelHeight;
		if (result.bevelInset == -1)
			result.bevelInset = source.bevelInset;
		if (result.upperHeight == -1)
			result.upperHeight = source.upperHeight;
		if (result.upperInset == -1)
			result.upperInset = source.upperInset;
        if (result.baseHeight == -1)
            result.baseHeight = source.baseHeight;
        if (result.cornerBevel == -1)
            result.cornerBevel = source.cornerBevel;
		
		return result;
	}
	
	public MeshCreatorSettings Clone ()
	{
		// All fields are floats, so the clone is fully independent of this object.
		MeshCreatorSettings clone = new MeshCreatorSettings();
		clone.upperHeight = upperHeight;
		clone.upperInset = upperInset;
		clone.bevelHeight = bevelHeight;
		clone.bevelInset = bevelInset;
        clone.baseHeight = baseHeight;
        clone.cornerBevel = cornerBevel;
		return clone;
	}


    public override string ToString()
    {
        return "upperHeight: " + upperHeight +
            " upperInset: " + upperInset +
            " bevelHeight: " + bevelHeight +
            " bevelInset: " + bevelInset +
            " baseHeight: " + baseHeight +
            " cornerBevel: " + cornerBevel;
    }
}
