/*
 * Holds the material, texture and color names that style a shape, filled either directly through
 * the constructor or from a list of XML elements. The XML path matches each element name to one
 * field and leaves fields without an element at their defaults: null strings and zeroed colors.
 */
using System;
using System.Xml;
using UnityEngine;
using Ixtefen;

[Serializable]
public class ShapeSettingsData
{
    public string name;
    public string materialName;
    public string insideMaterialName;
    public string menuMaterialName;
    public string textureName;
    public Color32 slashParticleColor1;
    public Color32 slashParticleColor2;
    public Color decalColor;

    public ShapeSettingsData(string aName, string aMaterialName, string aInsideMaterialName, string aMenuMaterialName, string aTextureName, Color32 aSlashParticleColor1,
        Color32 aSlashParticleColor2, Color aDecalColor)
    {
        name = aName;
        materialName = aMaterialName;
        insideMaterialName = aInsideMaterialName;
        menuMaterialName = aMenuMaterialName;

        textureName = aTextureName;

        slashParticleColor1 = aSlashParticleColor1;
        slashParticleColor2 = aSlashParticleColor2;

        decalColor = aDecalColor;
    }
    
    /// <summary>
    /// Element names are matched exactly, and a repeated element overwrites the earlier value.
    /// </summary>
    public ShapeSettingsData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            string nodeName = node.Name;

            switch (nodeName)
            {
                case "name":
                    name = node.InnerText;
                    break;
                    
                case "mat":
                    materialName = node.InnerText;
                    break;

                case "mat_inside":
                    insideMaterialName = node.InnerText;
                	break;
                    
                case "mat_menu":
                    menuMaterialName = node.InnerText;
                    break;

                case "tex":
                    textureName = node.InnerText;
                	break;

                case "pc1":
                    // The particle colors are parsed as Color32 and the decal color as Color,
                    // through two different Utils helpers; the decal call passes an extra true.
                    slashParticleColor1 = Utils.ParseColor32(node.InnerText);
                    break;

                case "pc2":
                    slashParticleColor2 = Utils.ParseColor32(node.InnerText);
                    break;
                    
                case "dc":
                    decalColor = Utils.ParseColor(node.InnerText, true);
                    break;
            }
        }
    }
}
