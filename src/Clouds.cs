/*
 * Drives one group of cloud sprites. Init gives each child cloud a sorting order, parallax speed,
 * size, random offset and alpha, with the first cloud as the base at the world origin. Move places
 * the group and passes the direction to every cloud; Update then checks about once a second
 * whether the base cloud is inside the boundary shape and tweens the shared speed factor down on
 * entry and up on exit. The enter and exit callbacks keep a visible count that gates Update and
 * Dissipate and tells the controller when the first cloud enters and the last leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Ixtefen;
using miraTo;

public partial class Clouds : MonoBehaviour
{
    /// <summary>
    /// Seconds for the slow-down tween when the base cloud moves onto the shape, and for the
    /// speed-up tween when it leaves.
    /// </summary>
    private const float slowDownBreakTime = 2.5f;
    private const float speedUpAcclTime = 5f;
    
    [System.NonSerialized]
    public bool isTutorialModeEnabled;
    
    private float _speedFactor = 1f;
    
    private CloudController cloudController;
    private BoundaryShape boundaryShape;
    
    private float speed = 0.5f;
    private float slowDownSpeed = 0.075f;
    
    private float scale;
    
    private Vector2 _sizeMax;
    private Vector2 _sizeMin;
    
    private int totalCloudCount;
    private int visibleCloudCount;
    
    private float shapeCheckTime;
    
    private bool isCloudsOnShape;
    private bool isDissipated;
    
    private Direction direction;
    
    private Transform baseCloudTransform;
    
    [Header("Linked Objects")]
    public List<Cloud> clouds;
    
    [Header("Settings")]
    public float parallaxFactor = 0.005f;
    
    public Vector2 sizeMax
    {
        get
        {
            return _sizeMax;
        }
    }
    
    public Vector2 sizeMin
    {
        get
        {
            return _sizeMin;
        }
    }
    
    public float speedFactor
    {
        get
        {
            return _speedFactor;
        }
        
        set
        {
            SetSpeedFactor(value);
        }
    }
    
    public void Init(GameController aGameController, CloudController aCloudController, Cloud.CloudSettings settings)
    {
        boundaryShape = aGameController.boundaryShape;
        cloudController = aCloudController;
        
        speed = settings.speed;
        slowDownSpeed = settings.slowDownSpeed;
        
        scale = settings.cloudsBaseScale;
        transform.localScale = new Vector3(scale, scale, 1f);
 
        baseCloudTransform = clouds[0].transform;
        
        totalCloudCount = clouds.Count;
        
        // Cloud layers
        List<int> cloudLayerOrders = new List<int>(totalCloudCount - 1);

        // Builds one sorting order per child cloud, skipping the base at index 0: integer
        // Random.Range gives 1 or 2 back clouds ordered -1, -2, and the rest count up from 1. With
        // 6 clouds and 2 back clouds the list is -1, -2, 1, 2, 3.
        int backCloudCount = UnityEngine.Random.Range(1, 3);
        for (int i = 1; i <= backCloudCount; i++)
        {
            cloudLayerOrders.Add(-i);
        }
        
        for (int i = totalCloudCount - backCloudCount, index = 1; index < i; index++)
        {
            cloudLayerOrders.Add(index);
        }
        
        Utils.Shuffle(cloudLayerOrders);

        // Cloud sizes
        float max = settings.maxCloudScale;
        float min = settings.minCloudScale;
        
        // Splits the scale range into one band per child, largest first, and draws a size inside
        // each band. Example: max 1, min 0.5 and 6 clouds give steps 0.1, so child 1 draws from
        // 1.0 to 0.9 and child 5 from 0.6 to 0.5.
        float steps = (max - min) / (totalCloudCount - 1);

        List<float> cloudSizes = new List<float>(totalCloudCount - 1);

        for (int i = 1; i < totalCloudCount; i++)
        {
            cloudSizes.Add(UnityEngine.Random.Range(max - (i - 1) * steps, max - i * steps));
        }
        
        Utils.Shuffle(cloudSizes);
        
        // _sizeMax and _sizeMin start from the base cloud and are widened component by component
        // by each child's FindMaxMin result, taken after that child's scale and offset are
        // applied.
        FindMaxMin(baseCloudTransform, out _sizeMax, out _sizeMin);

        Vector2 sizeMax;
        Vector2 sizeMin;

        Cloud cloud = null;
        
        SpriteRenderer spriteRenderer;
        
        for (int i = 0; i < totalCloudCount; i++)
        {
            cloud = clouds[i];
            spriteRenderer = cloud.GetComponent<SpriteRenderer>();
            
            // Child i takes entry i - 1 of the order and size lists, so both lists line up with
            // the children one to one; the base keeps order 0.
            int sortOrder = (i > 0 ? cloudLayerOrders[i - 1] : 0);
            
            spriteRenderer.sortingOrder = cloud.parallax = sortOrder;

            // Order shifts speed for parallax: with speed 0.5 and factor 0.005, order -2 gives
            // 0.495 and order 3 gives 0.5075, while the base keeps 0.5.
            float cloudSpeed = speed + speed * sortOrder * parallaxFactor;
            cloud.speed = cloudSpeed;
            
            cloud.clounds = this;

            if (i > 0)
            {
                cloud.transform.localScale = new Vector3(cloudSizes[i - 1], cloudSizes[i - 1], 1f);
                cloud.transform.Translate(new Vector3(UnityEngine.Random.Range(-0.15f, 0.1f), UnityEngine.Random.Range(-0.15f, 0.1f), 0f));

                FindMaxMin(cloud.transform, out sizeMax, out sizeMin);

                if (sizeMax.x > _sizeMax.x)
                {
                    _sizeMax.x = sizeMax.x;
                }

                if (sizeMax.y > _sizeMax.y)
                {
                    _sizeMax.y = sizeMax.y;
                }

                if (sizeMin.x < _sizeMin.x)
                {
                    _sizeMin.x = sizeMin.x;
                }

                if (sizeMin.y < _sizeMin.y)
                {
                    _sizeMin.y = sizeMin.y;
                }
                
                Color color = spriteRenderer.color;
                color.a = UnityEngine.Random.Range(settings.minChildCloudAlpha, settings.maxChildCloudAlpha);
                spriteRenderer.color = color;
            }
            else
            {
                cloud.transform.position = Vector3.zero;

                Color color = spriteRenderer.color;
                color.a = settings.motherCloudAlpha;
                spriteRenderer.color = color;
            }
        }
    }
    
    private void Update()
    {
        // Adds up frame time and tests the shape only once a full second has built up, and only
        // while some cloud is visible and the group is not dissipated.
        if (!isDissipated && visibleCloudCount > 0)
        {
            shapeCheckTime += Time.deltaTime;
            
            if (shapeCheckTime >= 1f)
            {
                shapeCheckTime = 0f;
                
                bool isOnShape = boundaryShape.PointIsInside(baseCloudTransform.position);

                if (isCloudsOnShape != isOnShape)
                {
                    isCloudsOnShape = isOnShape;

                    if (isOnShape)
                    {
                        SlowDown(slowDownBreakTime);
                    }
                    else if (!isOnShape)
                    {
                        SpeedUp(speedUpAcclTime);
                    }
                }
            }
        }
    }

    private void SlowDown(float time)
    {
        TweenParms parms = new TweenParms();
        
        parms.IntId(Config.tweenIdGame);
        // Tweens the speedFactor property by name, so each step goes through SetSpeedFactor to
        // every cloud; the target is slowDownSpeed / speed, e.g. 0.075 / 0.5 = 0.15.
        parms.Prop("speedFactor", slowDownSpeed / speed);
        parms.UpdateType(UpdateType.Update);
        
        if (isTutorialModeEnabled)
        {
            parms.OnComplete(OnSlowDownComplete);
        }
        
        HOTween.To(this, time, parms);
    }
    
    private void OnSlowDownComplete()
    {
        if (isTutorialModeEnabled)
        {
            TutorialManager tutorialManager = cloudController.gameController.tutorialManager;

            tutorialManager.SetTutorial(Tutorial.TUTORIAL_CLOUD);
            tutorialManager.StartTutorial();
        }
    }

    private void SpeedUp(float time)
    {
        HOTween.To(this, time, new TweenParms().IntId(Config.tweenIdGame).UpdateType(UpdateType.Update).Prop("speedFactor", 1f));
    }
    
    private void SetSpeedFactor(float speedFactor)
    {
        _speedFactor = speedFactor;
        
        foreach (Cloud cloud in clouds)
        {
            cloud.speedFactor = speedFactor;
        }
    }

    public void Move(Vector3 from, Direction aDirection)
    {
        transform.position = from;
        direction = aDirection;
        
        // Each cloud is shifted by how far its speed differs from the group speed over the time
        // the group needs to cover from.x: from.x -5 at speed 0.5 gives -10, so a cloud at 0.5075
        // moves by -0.075 and the base does not move.
        float timeOffset = from.x / speed;
        
        foreach (Cloud cloud in clouds)
        {
            cloud.transform.Translate(new Vector3((cloud.speed - speed) * timeOffset, 0f, 0f));
            cloud.Move(aDirection);
        }
    }
    
    public bool Dissipate(Direction windDirection)
    {
        if (isDissipated || visibleCloudCount == 0)
        {
            return false;
        }
        
        // Kills speed tweens running on this group; a slowed group is then tweened back to full
        // speed in a quarter second.
        HOTween.Kill(this);
        
        if (_speedFactor < 1f)
        {
            SpeedUp(.25f);
        }
        
        bool reverse = (windDirection != direction);
        
        // Set first and cleared if any cloud refuses, so the group counts as dissipated only when
        // every cloud accepted; a false result lets a later call try again.
        isDissipated = true;
        
        foreach (Cloud cloud in clouds)
        {
            if (!cloud.Dissipate(reverse))
            {
                isDissipated = false;
            }
        }

        return (isDissipated);
    }
    
    public Direction GetDissipateDirection()
    {
        return (baseCloudTransform.position.x < 0f ? Direction.Left : Direction.Right);
    }
    
    public void OnCloudEnterScreen(Cloud cloud)
    {
        if (visibleCloudCount == 0)
        {
            cloudController.OnCloudsEnter();
        }
        
        ++visibleCloudCount;
    }

    public void OnCloudExitScreen(Cloud cloud)
    {
        clouds.Remove(cloud);
        Destroy(cloud.gameObject);
        
        if (cloud.isEnterScreen)
        {
            --visibleCloudCount;
        }
        
        // When the last visible cloud leaves, the base reference is dropped and the controller is
        // told; otherwise the first remaining cloud becomes the base for the shape checks.
        if (visibleCloudCount == 0)
        {
            baseCloudTransform = null;
            cloudController.OnCloudsExit();
        }
        else
        {
            baseCloudTransform = clouds[0].transform;
        }
    }
}
