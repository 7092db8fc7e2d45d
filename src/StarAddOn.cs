/*
 * Registers with a star in Init, leaves and destroys itself in Detach, and disables itself when
 * the star detaches.
 */
using UnityEngine;

public class StarAddOn : MonoBehaviour
{
    protected Star star;

	public void Init(Star aStar)
	{
		star = aStar;
		star.AddAddOn(this);
	}
	
	public virtual void Detach()
	{
		star.RemoveAddOn(this);
		Destroy(this);
	}
	
	public virtual void OnStarDetached()
	{
		enabled = false;
	}
}
