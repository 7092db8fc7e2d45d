/*
 * Describes a decal by name, texture file and normal file, built either from a name and texture
 * file or from a list of XML elements.
 */
using System;
using System.Xml;
using UnityEngine;

[Serializable]
public class DecalData
{
    public string name;
    public string textureFilename;
	public string normalFilename;
    public Vector2 size;

	public DecalData(string aName, string aFilename)
    {
        name = aName;
        textureFilename = aFilename;
    }

    public DecalData(XmlNodeList xmlNodes)
    {
		// Reads the name, tex and nor elements; other names are ignored and absent ones leave the
		// field null.
		foreach (XmlNode node in xmlNodes)
        {
            string nodeName = node.Name;

            switch (nodeName)
            {
                case "name":
                    name = node.InnerText;
                    break;
                    
                case "tex":
                    textureFilename = node.InnerText;
                    break;

                case "nor":
                    normalFilename = node.InnerText;
                    break;
            }
        }
    }
}
