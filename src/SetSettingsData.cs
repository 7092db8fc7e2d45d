/*
 * Holds the settings of a level set parsed from XML: a name, the background and ambiance particle
 * names under visual, a shape preset id and mesh settings under shape, and an editor color under
 * editor. Each section is a nested switch over its children, unknown element names at either level
 * are skipped, and a repeated element overwrites the earlier value.
 */
using System;
using System.Xml;
using UnityEngine;
using Ixtefen;

[Serializable]
public class SetSettingsData
{
    public string name;
	public string backgroundName;
    public string ambianceParticleName;
    
    /// <summary>
    /// Stays -1 when the parameterless constructor is used or no pId element is read.
    /// </summary>
    public int shapePresetId = -1;

    public MeshCreatorSettings meshSettings;
    
    /// <summary>
    /// Fields never read keep their defaults: null strings, null meshSettings and an all-zero
    /// Color.
    /// </summary>
    public Color editorColor;

    public SetSettingsData()
    {
        
    }

    public SetSettingsData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            string nodeName = node.Name;

            switch (nodeName)
            {
                case "name":
                    name = node.InnerText;
                	break;
                    
                case "visual":
                    foreach (XmlNode visualNode in node.ChildNodes)
                    {
                        string visualChildNodeName = visualNode.Name;
                        
                        switch (visualChildNodeName)
                        {
                            case "bg":
                                backgroundName = visualNode.InnerText;
                                break;

                            case "particle":
                                ambianceParticleName = visualNode.InnerText;
                                break;
                        }
                    }
                    
                    break;
                    
                case "shape":
                    foreach (XmlNode shapeNode in node.ChildNodes)
                    {
                        string shapeChildNodeName = shapeNode.Name;
                        
                        switch (shapeChildNodeName)
                        {
                            case "pId":
                                // pId must be an integer; other text makes int.Parse throw.
                                shapePresetId = int.Parse(shapeNode.InnerText);
                                break;
                                
                            case "mesh":
                                // The mesh element's children go to MeshCreatorSettings as a list;
                                // a repeated mesh element replaces the earlier settings.
                                meshSettings = new MeshCreatorSettings(shapeNode.ChildNodes);
                                break;
                        }
                    }
                    
                    break;
                    
                case "editor":
                    foreach (XmlNode editorNode in node.ChildNodes)
                    {
                        string editorChildNodeName = editorNode.Name;

                        switch (editorChildNodeName)
                        {
                            case "color":
                                editorColor = Utils.ParseColor(editorNode.InnerText);
                                break;
                        }
                    }
                    
                    break;
            }
        }
    }
}
