using System.Collections.Generic;
using System.Xml;

// A child of <offers>: <pack id="..." hidden="1"><vGood type="INFINITE_ENERGY">1</vGood></pack>
public class StoreOfferPack
{
	public enum VGoodType
	{
		INFINITE_ENERGY,
	}

	public class VGood
	{
		public VGoodType type;
		public int count;

		public VGood(VGoodType type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}

	public string id;
	// A hidden pack shows only while its special offer runs.
	public bool hidden;
	private List<VGood> _vGoods = new List<VGood>();

	public StoreOfferPack(XmlNode xmlNode)
	{
		id = xmlNode.Attributes.GetNamedItem("id").Value;
		XmlNode hiddenNode = xmlNode.Attributes.GetNamedItem("hidden");
		hidden = hiddenNode != null && hiddenNode.Value == "1";

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			if (node.Name == "vGood")
			{
				VGoodType type = (VGoodType)System.Enum.Parse(typeof(VGoodType), node.Attributes.GetNamedItem("type").Value);
				_vGoods.Add(new VGood(type, int.Parse(node.InnerText)));
			}
		}
	}

	// A pack without the vGood gives a count of 0.
	public VGood GetVGood(VGoodType type)
	{
		foreach (VGood vGood in _vGoods)
		{
			if (vGood.type == type)
				return vGood;
		}
		return new VGood(type, 0);
	}
}
