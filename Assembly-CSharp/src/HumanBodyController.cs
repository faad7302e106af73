/*
 * Moves the human model's bones to match ModelsManager's rotation for each segment, and captures
 * the bones' local rotations for deploying. Both run only when HumanBodyView raises its request
 * events. HumanoidBoneMapping turns each body segment into the Unity humanoid bone it drives.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanBodyController : IController
{
    HumanBodyView view;
    ModelsManager models;
    /// <summary>
    /// Reused across calls: each segment's entry is overwritten with the bone's latest local
    /// rotation.
    /// </summary>
    Dictionary<BodySegment, Quaternion> LocalRotationBySegment = new Dictionary<BodySegment, Quaternion>();

    public HumanBodyController (HumanBodyView view, ModelsManager manager)
    {
        this.view = view;
        models = manager;
    }

    public override void Enable()
    {
        view.OnSegmentUpdateRequest += UpdateSegment;
        view.OnUpdateLocalRotationRequest += UpdateLocalRotation;
    }

    public override void Disable()
    {
        view.OnSegmentUpdateRequest -= UpdateSegment;
        view.OnUpdateLocalRotationRequest -= UpdateLocalRotation;
    }

    void UpdateSegment(BodySegment segment)
    {
        // Segments with no rotation in the model leave their bone as it is. The rotation is
        // applied in world space, not local.
        if (models.RotationBySegment.TryGetValue(segment, out Quaternion rotation))
        {
            view.animator.GetBoneTransform(HumanoidBoneMapping(segment)).rotation = rotation;
        }
    }

    void UpdateLocalRotation()
    {
        int length = System.Enum.GetNames(typeof(BodySegment)).Length;
        for (int i = 0; i < length; i++)
        {
            BodySegment segment = (BodySegment)i;
            UpdateLocalRotationForDeploy(segment);
        }
    }

    void UpdateLocalRotationForDeploy(BodySegment segment)
    {
        Quaternion rotation = view.animator.GetBoneTransform(HumanoidBoneMapping(segment)).localRotation;
        if(!LocalRotationBySegment.ContainsKey(segment))
        {
            LocalRotationBySegment.Add(segment, rotation);
        }
        else
        {
            LocalRotationBySegment[segment] = rotation;
        }
        // The dictionary is handed to models after each segment, so after the loop it holds every
        // segment's local rotation.
        models.LocalRotationBySegment = LocalRotationBySegment;
    }

    HumanBodyBones HumanoidBoneMapping(BodySegment segment)
    {
        switch (segment)
        {
            case BodySegment.head:
                return HumanBodyBones.Head;
            case BodySegment.body:
                return HumanBodyBones.UpperChest;
            case BodySegment.leftUpperArm:
                return HumanBodyBones.LeftUpperArm;
            case BodySegment.leftLowerArm:
                return HumanBodyBones.LeftLowerArm;
            case BodySegment.leftHand:
                return HumanBodyBones.LeftHand;
            case BodySegment.rightUpperArm:
                return HumanBodyBones.RightUpperArm;
            case BodySegment.rightLowerArm:
                return HumanBodyBones.RightLowerArm;
            case BodySegment.rightHand:
                return HumanBodyBones.RightHand;
        }
        // A segment with no case above falls back to UpperChest, the same bone that body uses.
        return HumanBodyBones.UpperChest;
    }
}
