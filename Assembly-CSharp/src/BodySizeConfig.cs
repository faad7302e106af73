/*
 * Carries one named set of body measurements as a serializable value type, so assigning it copies
 * every field.
 */
using System;

/// <summary>
/// One set of body measurements in centimetres; presets have isCustomize false.
/// </summary>
[Serializable]
public struct BodySizeConfig
{
    public string name;
    public bool isCustomize;
    public float head;
    public float neck;
    public float body;
    public float shoulderWidth;
    public float upperArm;
    public float forearm;
    public float hand;

    /// <summary>
    /// The seven lengths are all floats, so swapped arguments still compile; callers must keep the
    /// declared order.
    /// </summary>
    public BodySizeConfig(string name, bool isCustomize, float head, float neck, float body, float shoulderWidth, float upperArm, float forearm, float hand)
    {
        this.name = name;
        this.isCustomize = isCustomize;
        this.head = head;
        this.neck = neck;
        this.body = body;
        this.shoulderWidth = shoulderWidth;
        this.upperArm = upperArm;
        this.forearm = forearm;
        this.hand = hand;
    }
}
