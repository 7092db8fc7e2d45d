/*
 * Shows a small badge on a booster button with one of three looks: a positive count, a plus sign
 * on a purchase background, or a blank soft-coin background when the count is zero or less. A
 * passive background replaces the background in any of these when set. Every setter funnels into
 * UpdateSprite, and SetNumber also reactivates the badge, so only Hide leaves it off.
 */
using UnityEngine;
using TMPro;

public class BoosterButtonBadge : MonoBehaviour {
	private bool _usesSoftCoin;
	private bool _usesPassiveBg;
	
	[Header("Linked Objects")]
	public SpriteRenderer bgRenderer;
	public TextMeshPro label;
	
	[Header("Sprites")]
	public Sprite numberBgSprite;
	public Sprite purchaseBgSprite;
	public Sprite softCoinBgSprite;
	public Sprite passiveBgSprite;
	
	private int _number;
	public int number {
		get { return _number; }
		set { SetNumber(value); }
	}
	
	public bool usesSoftCoin {
		get { return _usesSoftCoin; }
		set { UseSoftCoin(value); }
	}
	
	public void UseSoftCoin(bool use) {
		if (use == _usesSoftCoin) return;
		
		_usesSoftCoin = use;
		UpdateNumber();
	}
	
	public void SetNumber(int number) {
		_number = number;
		gameObject.SetActive(true);
		
		UpdateSprite();
	}
	
	public void UsePassiveBg(bool passive) {
		_usesPassiveBg = passive;
		UpdateSprite();
	}
	
	private void UpdateSprite() {
		// Zero or negative counts fall through to the purchase or soft-coin look.
		if (number > 0) {
			label.text = number.ToString();
			label.fontSize = 4.6f;
			label.transform.localPosition = new Vector3(0f, -0.022f, -0.1f);
			
			bgRenderer.sprite = _usesPassiveBg ? passiveBgSprite : numberBgSprite;
		} else {
			if (!_usesSoftCoin) {
				label.text = "+";
				label.fontSize = 9f;
				label.transform.localPosition = new Vector3(0.015f, 0.038f, -0.1f);
				
				bgRenderer.sprite = _usesPassiveBg ? passiveBgSprite : purchaseBgSprite;
			} else {
				label.text = string.Empty;
				bgRenderer.sprite = _usesPassiveBg ? passiveBgSprite : softCoinBgSprite;
			}
		}
	}
	
	private void UpdateNumber() {
		SetNumber(_number);
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	public void Reset() {
		// Ends active and showing the plus sign, because SetNumber reactivates the object.
		UseSoftCoin(false);
		SetNumber(0);
	}
}
