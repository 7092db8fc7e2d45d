/*
 * Scrolls a content transform inside a rectangular mask along one axis in response to EasyTouch
 * drag and swipe events. While the finger is down, a drag moves the content directly, with
 * rubber-band damping past either end, and records recent speeds. On release, the average of those
 * speeds becomes a velocity that Update decays with friction. Once that velocity dies out, any
 * overshoot springs back to the nearest bound. Drag and animation motion goes through SetScroll,
 * which clamps to one offScreenMargin beyond the range. Start and stop are paired by isScrolling
 * and raised on static events shared by every Scroller instance.
 */
using System;
using UnityEngine;

public class Scroller : MonoBehaviour
{
	public delegate void	ScrollAction (Scroller scoller);

	[Header ("Mask & Content")]
	public Transform		mask;
	public Transform		content;
	private float			_contentSize = 10;
	public float			contentSize {
        get { return _contentSize; }
        set { SetContentSize (value); }
    }
	public float 			startPosition;

	private Vector2			_maskSize;
	public Vector2			maskSize { get { return _maskSize; } }


	[Header ("Linked Objects")]
	[SerializeField] Camera	scrollCamera;
	[NonSerialized]	public bool	inputEnabled = true;


	[Header ("Scroll Settings")]
	public bool		isVertical = true;

    // normal scroll settings
    public float    friction = 0.1f;
    public float    maxSpeed = 50;

    // for insufficient scrolling items
    public float    offScreenMargin = 1.0f;
    public float    offScreenFriction = 0.8f;
    public float    offScreenMaxSpeed = 2;

    // back animation
    public float    goBackSpeed = 10;
	

	// event
	public static event ScrollAction OnScrollStart;
	public static event ScrollAction OnScrollStop;


	/// <summary>
	/// Full world height visible through scrollCamera, used to turn pixel deltas into world units;
	/// it stays zero until a camera is set, and drags then move nothing.
	/// </summary>
	private float	orthoSize2;

	private bool	isScrolling = false;
	private bool	isScrollAnimPlaying = false;
	private bool	isScrollBack = false;
	private bool	isEnterOffsetZone = false;

	private bool	isDraging = false;
	private float	scrollBackY;
	private float	scrollPos	= 0;
	
	/// <summary>
	/// Despite the names, scrollMax is the numerically lower bound of the valid range and scrollMin
	/// the upper one; positions between them need no spring-back.
	/// </summary>
	private float	scrollMax	= 0;
	private float	scrollMin	= 0;
	private float	scrollSpeed = 0;
	private Vector3 contentPos;
	
    private float[] dragDeltaPos;
	private int	 	dragDeltaPosCount = 5;
	private float	dragTime;
	private int 	dragDeltaPosIndex = 0;	

	void Awake ()
	{
		if (scrollCamera != null) {
		    UpdateOrthoSize ();
		}
		
        _maskSize = mask.GetComponent< Renderer > ().bounds.size;
        contentPos = content.localPosition;
        if (isVertical)
        {
            // Example: mask height 4 and content 10 give scrollMax 2 and scrollMin 8, and
            // startPosition 0.5 puts the content at 5.
            scrollMax = _maskSize.y * 0.5f;
            scrollMin = _contentSize - _maskSize.y * 0.5f;
            scrollPos = scrollMax + (scrollMin - scrollMax) * startPosition;
            contentPos.y = scrollPos;
        } 
        else 
        {
            // Horizontal content moves toward negative x as it scrolls, so the range is negative:
            // mask width 4 and content 10 give scrollMax -8 and scrollMin -2.
            scrollMax = -_contentSize + _maskSize.x * 0.5f;
            scrollMin = -_maskSize.x * 0.5f;
            scrollPos = scrollMin + (scrollMax - scrollMin) * startPosition;
            contentPos.x = scrollPos;
        }
        content.localPosition = contentPos;

        CreateDeltaPos ();
    }

    void Update ()
	{
		if (isScrollAnimPlaying)
		{
			float absSpeed = Mathf.Abs (scrollSpeed);
			if (absSpeed > 0.01f)  // isn't completed scroll animation
            {
				// Velocity is in world units per second on unscaled time, so inertia keeps running
				// when Time.timeScale is zero.
				float res = scrollPos + scrollSpeed * Time.unscaledDeltaTime;
				if (!isEnterOffsetZone) {
			        if (res < scrollMax || res > scrollMin) 
			        {
						scrollPos = (res < scrollMax) ? scrollMax : scrollMin;
						scrollSpeed = Mathf.Clamp (scrollSpeed, -offScreenMaxSpeed, offScreenMaxSpeed);
						isEnterOffsetZone = true;
					}
					else 
					{
						// Friction is applied once per frame rather than per second: with 0.1, a
						// speed of 10 becomes 9, then 8.1.
						scrollSpeed *= (1.0f - friction);
					}
                } 
                else if (res == scrollMax - offScreenMargin || res == scrollMin + offScreenMargin)
				{
                    scrollSpeed = 0;
                } 
                else if (res < scrollMax || res > scrollMin) 
				{
                    scrollSpeed *= (1.0f - offScreenFriction);
                } 
				SetScroll (res);
			} 
			else        // is completed scroll
            {
			    // Once inertia has died out, an overshoot hands over to the spring-back branch;
			    // otherwise the scroll is finished and the stop event fires.
			    if (scrollPos < scrollMax || scrollPos > scrollMin) 
				{
					if (scrollPos < scrollMax) 
					{
						scrollBackY = scrollMax;
					}
					else 
					{
						scrollBackY = scrollMin;
					}
					isScrollBack = true;
					scrollSpeed = 0;
				}
				else 
				{
					OnScrollPositionChangeStop ();
				}
				isScrollAnimPlaying = false;
			}
		} 
		else if (isScrollBack)
		{

			// Moves a fixed fraction of the remaining gap each frame: with goBackSpeed 10 and a
			// gap of 1, the gap becomes 0.9, then 0.81, until under 0.01, then snaps; a value of 1
			// jumps straight to the bound.
			scrollPos +=  (scrollBackY - scrollPos) / goBackSpeed;
			
			if (Mathf.Abs (scrollPos - scrollBackY) < 0.01f) 
			{
				scrollPos = scrollBackY;
				isScrollBack = false;
				OnScrollPositionChangeStop ();
			}
            SetScroll (scrollPos);
		}
	}

    /// <summary>
    /// Set content size
    /// </summary>
    /// <param name="size">if size is smaller than mask size, it is fixed to mask size.</param>
    void SetContentSize (float size)
	{
		float maskSize = isVertical ? _maskSize.y : _maskSize.x;

		// Clamping to the mask size keeps scrollMin at or above scrollMax: content 3 in a mask of
		// 4 becomes 4, giving a range of zero length. The mask size is measured in Awake, so a
		// size set earlier is compared against zero.
		if (size < maskSize)
			size = maskSize;

		if (_contentSize == size)
			return;

		_contentSize = size;

		if (isVertical) 
		{
			scrollMin = _contentSize - _maskSize.y * 0.5f;
			if (scrollPos > scrollMin) 
			{
				scrollPos = scrollMin;
				isScrollBack = false;
				isScrollAnimPlaying = false;
			}
		}
		else 
		{
			scrollMax = - _contentSize + _maskSize.x * 0.5f;
			if (scrollPos < scrollMax) 
			{
				scrollPos = scrollMax;
				isScrollBack = false;
				isScrollAnimPlaying = false;
			}
		}
	}
	
	public void SetScrollCamera (Camera cam)
	{
		scrollCamera = cam;

		UpdateOrthoSize ();
	}
	
	void UpdateOrthoSize ()
	{
		if (scrollCamera == null) 
			return;
		
		orthoSize2 = scrollCamera.orthographicSize * 2;
	}
		
	void SetScroll (float pos, bool asyncLoad = true)
	{
		// Hard limit one offScreenMargin beyond the range: with range 2 to 8 and margin 1,
		// positions stay within 1 to 9.
		if (pos < scrollMax - offScreenMargin) 
		{
			pos = scrollMax - offScreenMargin;
		} 
		else if (pos > scrollMin + offScreenMargin)
		{
			pos = scrollMin + offScreenMargin;
		}
		scrollPos = pos;
		

		if (isVertical) 
		{
			contentPos.y = pos;
		} 
		else 
		{
			contentPos.x = pos;
		}
		content.localPosition = contentPos;
	}

	void OnDragStart (Gesture gesture)
	{
		if (!inputEnabled)
			return;
		
		Vector3 pos = gesture.position;
		pos.z = 10;
		Vector3 wPos = scrollCamera.ScreenToWorldPoint (pos);
		
		Vector3 vPos = transform.position;

		float w = _maskSize.x * 0.5f;
		float h = _maskSize.y * 0.5f;
		
		// Touches outside the mask rectangle, centred on this transform, are ignored, so the drag
		// that follows is not taken by this scroller.
		if (wPos.x < vPos.x - w || wPos.x > vPos.x + w || wPos.y < vPos.y - h || wPos.y > vPos.y + h) 
			return;
		
		ClearDeltaPos ();
		
		isDraging = true;

		isScrollBack = false;
		isScrollAnimPlaying = false;
		isEnterOffsetZone = false;

        OnScrollPositionChangeStart ();
    }
	
	void OnDragEnd (Gesture gesture)
	{
		if (!inputEnabled || !isDraging)
			return;

		float delta = isVertical ? gesture.deltaPosition.y : gesture.deltaPosition.x;

		float speed = delta != 0 ? (delta / (Time.unscaledTime - dragTime)) : 0;
		AddDeltaPos (speed);

		// Converts the averaged pixel speed to world units: 500 pixels per second, orthoSize2 10
		// and screen height 1000 give 5 units per second before the maxSpeed clamp.
		scrollSpeed = orthoSize2 * (GetAvarageDeltaPos () / Screen.height);
		
		if (scrollSpeed > maxSpeed) 
		{
			scrollSpeed = maxSpeed;
		} 
		else if (scrollSpeed < -maxSpeed) 
		{
			scrollSpeed = -maxSpeed;
		}
		isScrollAnimPlaying = true;
		
		isDraging = false;
	}
	
	void OnDrag (Gesture gesture)
	{
		if (!inputEnabled || !isDraging)
			return;

		float delta = isVertical ? gesture.deltaPosition.y : gesture.deltaPosition.x;
		
		float timeDelta = Time.unscaledTime;
		float speed = delta != 0 ? (delta / (timeDelta - dragTime)) : 0;
		AddDeltaPos (speed);
		
		dragTime = timeDelta;
		
		float res = scrollPos + orthoSize2 * (delta / Screen.height);

		if (res < scrollMax || scrollPos > scrollMin) 
		{
			float overDelta = 0;
			if (res < scrollMax) 
			{
				overDelta = scrollMax - res;
			}
			else 
			{
				overDelta = scrollPos - scrollMin;
			}
			// Rubber band: the further past the end, the less the finger moves the content; with
			// margin 1 and an overshoot of 0.5, t is 0.5 and the step is scaled by 0.375, reaching
			// zero at a full margin.
			float t = Mathf.Clamp (overDelta / offScreenMargin, 0, 1f);
			
			res = scrollPos + orthoSize2 * (delta / Screen.height) * (1f - t) * 0.75f;
		}
		
        SetScroll (res);
	}


	void CreateDeltaPos ()
	{
		dragDeltaPos = new float[dragDeltaPosCount];
	}
	
	void AddDeltaPos (float pos)
	{		
		dragDeltaPos[dragDeltaPosIndex] = pos;
		
		if ( ++dragDeltaPosIndex == dragDeltaPosCount) 
		{
			dragDeltaPosIndex = 0;
		}
	}

	void ClearDeltaPos ()
	{
		dragDeltaPosIndex = 0;
		
		for (int i = 0; i < dragDeltaPosCount; ++i)
		{
			dragDeltaPos[i] = 0;
		}
	}
	
	float GetAvarageDeltaPos ()
	{
		float avg = 0;
		int count = 0;
		for (int i = 0; i < dragDeltaPosCount; ++i) 
		{
			// Zero samples are skipped so cleared slots and still frames do not pull the average
			// toward zero; with no samples the result is 0.
			if (dragDeltaPos[i] != 0) 
			{
				avg += dragDeltaPos[i];
				count++;
			}
		}
		return count == 0 ? 0 : avg / count;
	}
	
	void OnScrollPositionChangeStart ()
	{
        // Start and stop fire only on a change of isScrolling, so listeners see each start paired
        // with one stop.
        if (isScrolling) return;

	    isScrolling = true;

	    if (OnScrollStart != null)
        {
	        OnScrollStart (this);
	    }
	}

	void OnScrollPositionChangeStop ()
	{
        if (!isScrolling) return;

	    isScrolling = false;

	    if (OnScrollStop != null)
        {
	        OnScrollStop (this);
	    }
	}
	
	void OnEnable ()
	{
		EasyTouch.On_Drag 		+= OnDrag;

		EasyTouch.On_DragStart 	+= OnDragStart;
		EasyTouch.On_DragEnd 	+= OnDragEnd;
		
		// Swipes reuse the drag handlers, so both gesture kinds scroll the same way.
		EasyTouch.On_Swipe 		+= OnDrag;

		EasyTouch.On_SwipeStart += OnDragStart;
		EasyTouch.On_SwipeEnd 	+= OnDragEnd;
	}

	void OnDisable ()
	{
		UnsubscribeEvent ();
	}
	
	void OnDestroy ()
	{
		UnsubscribeEvent ();
	}

	void UnsubscribeEvent ()
	{
		EasyTouch.On_Drag 		-= OnDrag;
		
		EasyTouch.On_DragStart 	-= OnDragStart;
		EasyTouch.On_DragEnd 	-= OnDragEnd;
		
		EasyTouch.On_Swipe 		-= OnDrag;
		
		EasyTouch.On_SwipeStart -= OnDragStart;
		EasyTouch.On_SwipeEnd 	-= OnDragEnd;
    }
}
