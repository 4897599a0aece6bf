/*
 * Awake deactivates the object when a random value in 0 to 1 exceeds EnableChance, so the default
 * 0.5 keeps it about half the time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RandomEnabler : MonoBehaviour {
    public float EnableChance = .5f;
    
    void Awake() {
        if (Random.Range(0f, 1f) > this.EnableChance) {
            this.gameObject.SetActive(false);
        }
    }
    
    void Start() {
        
    }
    
    void Update() {
        
    }
}
