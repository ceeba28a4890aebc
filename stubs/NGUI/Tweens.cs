// Stand-in for NGUI's tweens: state holders (src/ sets the factor and enables them, reads no result).
using UnityEngine;

public class TweenAlpha : MonoBehaviour { public float tweenFactor; }
public class TweenScale : MonoBehaviour { public float tweenFactor; }
public class TweenPosition : MonoBehaviour { public float tweenFactor; }
