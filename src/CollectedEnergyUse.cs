/*
 * Plays the animation that moves collected energy into the energy stock: the object scales in,
 * spawns one icon per unit that fits, flies each icon to the end position, and scales out and
 * destroys itself after the last one arrives. Init must follow Awake and starts the chain;
 * optional SendMessage callbacks report the first arrival and the end.
 */
using UnityEngine;
using Holoville.HOTween;

public class CollectedEnergyUse : MonoBehaviour
{
    private DataManager dataManager;
    private InGameItem energy;
    
    private int totalCount;
    private int count;
    
    private int sortingLayerOrder;
    
    private Vector3 startPosition;
    private Vector3 endPosition;
    private float targetScale;
    
    private GameObject callbackReceiver;
    
    private string onCollectedEnergyUsedMethodName;
    private string onAnimDidFinishMethodName;
    
    [Header("Prefabs")]
    public GameObject energyIconPrefab;
    
    void Awake ()
    {
        dataManager = DataManager.Instance;
        energy = dataManager.energyItem;
    }
    
    public void Init(Vector3 animStartPosition, Vector3 animEndPosition, float energyTargetScale, int energySortingLayerOrder = 0, GameObject animCallbackReceiver = null,
        string onCollectedEnergyUsedMethod = null, string onAnimDidFinishMethod = null)
    {
        startPosition = animStartPosition;
        endPosition = animEndPosition;
        targetScale = energyTargetScale;

        sortingLayerOrder = energySortingLayerOrder;
        
        callbackReceiver = animCallbackReceiver;
        
        onCollectedEnergyUsedMethodName = onCollectedEnergyUsedMethod;
        onAnimDidFinishMethodName = onAnimDidFinishMethod;
        
        // Icons travel 0.5 lower in z than the given points, and the container itself is placed
        // 0.1 lower than the start.
        startPosition.z -= 0.5f;
        endPosition.z -= 0.5f;
        
        // Only as many icons as the stock can still hold are flown: 5 collected, a maximum of 10
        // and 8 held give 2. With 0 no icon is created, so PlayEndAnim is never reached.
        totalCount = Mathf.Min(dataManager.collectedEnergyCount, energy.settings.maxAmount - energy.count);
        
        transform.position = new Vector3(animStartPosition.x, animStartPosition.y, animStartPosition.z - 0.1f);
        
        // From tweens the scale up from zero to its current value, then PlayEnergyAnim starts.
        HOTween.From(transform, 0.25f, new TweenParms().Delay(0.2f).Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBack).OnComplete(PlayEnergyAnim));
    }
    
    void PlayEnergyAnim()
    {
        for (int i = 0; i < totalCount; i++)
        {
            GameObject energyIcon = Instantiate(energyIconPrefab) as GameObject;
            // Icons stay inactive until their own tween starts, so delayed icons are not shown at
            // the spawn point early.
            energyIcon.SetActive(false);
            
            energyIcon.GetComponent<SpriteRenderer>().sortingOrder = sortingLayerOrder;

            Transform energyTrans = energyIcon.transform;
            energyTrans.parent = transform;
            
            energyTrans.localPosition = new Vector3(Random.Range(-.4f, .4f), Random.Range(-.4f, .4f), -0.1f);
            energyTrans.localScale = new Vector3(0.5f, 0.5f, 1f);
            
            float time = 0.3f;
            // Staggers the icons: icon 3 waits 0.5 to 0.65 seconds, since each index step adds 0.1
            // to 0.15.
            float delay = 0.2f + Random.Range(0.1f, 0.15f) * i;
            
            HOTween.To(energyTrans, time, new TweenParms().Delay(delay).OnStart(OnEnergyAnimStart, energyIcon)
                .Prop("position", endPosition).Ease(EaseType.EaseInOutSine)
                .OnComplete(OnEnergyAnimDidFinish, energyIcon)
            );
            
            HOTween.To(energyTrans, time - .01f, new TweenParms().Delay(delay).Prop("localScale", new Vector3(targetScale, targetScale, 1f)).Ease(EaseType.EaseInOutSine));
        }
    }
    
    void OnEnergyAnimStart(TweenEvent data)
    {
        GameObject energyIcon = (GameObject)data.parms[0];
        energyIcon.SetActive(true);
    }
    
    void OnEnergyAnimDidFinish(TweenEvent data)
    {
        ++count;
        
        // Energy is spent once, on the first arrival rather than per icon, and the last arrival
        // starts the closing animation.
        if (count == 1)
        {
            dataManager.UseCollectedEnergy(-1);
            
            if (callbackReceiver != null && onCollectedEnergyUsedMethodName != null)
            {
                callbackReceiver.SendMessage(onCollectedEnergyUsedMethodName);
            }
        }
        
        if (count == totalCount)
        {
            PlayEndAnim();
        }
        
        GameObject energyIcon = (GameObject)data.parms[0];
        Destroy(energyIcon);
    }
    
    void PlayEndAnim()
    {
        HOTween.To(transform, 0.25f, new TweenParms().Delay(0.1f)
            .Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack)
            .OnComplete(OnEndAnimDidFinish)
        );
    }
    
    void OnEndAnimDidFinish()
    {
        // The finish callback is sent before the object is destroyed.
        if (callbackReceiver != null && onAnimDidFinishMethodName != null)
        {
            callbackReceiver.SendMessage(onAnimDidFinishMethodName);
        }
        
        Destroy(gameObject);
    }
}
