/// <summary>
/// The tracked body segments. Their values 0 to 7 index the pairings, the saved user config and
/// the deploy frame, so the order is fixed.
/// </summary>
public enum BodySegment
{
    head,
    body,
    leftUpperArm,
    leftLowerArm,
    leftHand,
    rightUpperArm,
    rightLowerArm,
    rightHand
}
