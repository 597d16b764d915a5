/*
 * An empty MonoBehaviour that adds no fields and no behaviour.
 */
using UnityEngine;
using D1.WebDisplay.CanvasUI;

public class WebPageScroll : MonoBehaviour{
    
}
