/*
 * Base for items placed in a Scroller's content; it tracks whether each item overlaps the mask and
 * raises OnVisible or OnInvisible when that changes. Subclasses call Init with the item size and
 * scroller, then place the item through position. Visibility is rechecked on every move, and each
 * frame while any Scroller reports scrolling through its static start and stop events.
 */
using UnityEngine;

public class ScrollerItem : MonoBehaviour
{
	protected enum Visibility
	{
		None,
		Visible,
		Invisible,
	}
	/// <summary>
	/// Starts as None so the first check always raises one of the callbacks.
	/// </summary>
	protected Visibility		_visibility;
	protected Vector2			_size 		= Vector2.zero;
	protected Vector2 			_maskSize 	= Vector2.zero;
	protected bool				isVerticalScroll;
	private bool				_checkPosition;

	private Transform			parent;
	protected Vector3			_position 	= Vector3.zero;
	public Vector2 				size 		{ get { return _size; } }
	public Vector3 				position 	{ get { return _position; } 
		set { SetPosition (value); }
	}

	protected void Init (Vector2 size, Scroller scroller)
	{
		_size = size;
		_maskSize = scroller.maskSize;
		
		isVerticalScroll = scroller.isVertical;

		parent = transform.parent;
	}

	protected virtual void Update ()
	{
		if (!_checkPosition)
			return;
		
		CheckPosition ();
	}
	
	void CheckPosition ()
	{
		
		bool outside = false;
		
		if (isVerticalScroll) 
		{
			// Item centre relative to a mask centred at zero: with mask height 4 and item height 1
			// at y 3, the lower edge at 2.5 is above the top at 2, so the item is outside.
			float y = parent.localPosition.y + _position.y;

			outside = (_maskSize.y * 0.5f < y - _size.y * 0.5f || - _maskSize.y * 0.5f > y + _size.y * 0.5f);
		} 
		else 
		{
			float x = parent.localPosition.x + _position.x;

			outside = (_maskSize.x * 0.5f < x - _size.x * 0.5f || - _maskSize.x * 0.5f > x + _size.x * 0.5f);

        }
		
		if (outside && _visibility != Visibility.Invisible) 
		{
			OnInvisible ();
		}
		else if (!outside && _visibility != Visibility.Visible) 
		{
			OnVisible ();
		}
	}

    public void SetPosition ( Vector3 position)
    {
		if (_position == position) 
			return;
		
		_position = transform.localPosition = position;

        CheckPosition ();
    }
	
	protected virtual void OnVisible ()
	{
		_visibility = Visibility.Visible;
	}
	
	protected virtual void OnInvisible ()
	{
		_visibility = Visibility.Invisible;	
	}	
	
	protected virtual void OnScrollStart (Scroller scroller)
	{
		_checkPosition = true;
	}
	
	protected virtual void OnScrollStop (Scroller scroller)
	{
		_checkPosition = false;
	}

	protected virtual void OnEnable ()
	{
		SubscribeEvent ();
	}
		
	void OnDisable ()
	{
		UnsubscribeEvent ();
	}
	
	protected virtual void OnDestroy ()
	{
		UnsubscribeEvent ();
	}

	protected virtual void SubscribeEvent ()
	{
		Scroller.OnScrollStart += OnScrollStart;
		Scroller.OnScrollStop += OnScrollStop;
	}

	protected virtual void UnsubscribeEvent ()
	{
		Scroller.OnScrollStart	-= OnScrollStart;
		Scroller.OnScrollStop 	-= OnScrollStop;
	}
}
