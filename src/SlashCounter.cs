using UnityEngine;
using Holoville.HOTween;
using TMPro;

/// <summary>
/// The HUD count of slashes left in a level with a slash target.
/// </summary>
public class SlashCounter : MonoBehaviour
{
	public TextMeshPro label;

	public void SetSlash(int count, bool withAnimation)
	{
		label.text = count.ToString();
		if (withAnimation)
		{
			Punch();
		}
	}

	public void ChangeSlashWithBooster(int count)
	{
		SetSlash(count, true);
	}

	private void Punch()
	{
		Transform labelTransform = label.transform;
		labelTransform.localScale = Vector3.one * 1.4f;
		HOTween.To(labelTransform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
	}
}
