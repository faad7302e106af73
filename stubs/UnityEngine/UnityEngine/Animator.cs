// Stand-in for Unity's Animator: parameters, state speed and the humanoid bones, which are the
// descendants named as the bones.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed { get; set; } = 1;

        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(speed);

        /// <summary>
        /// The first descendant (depth first) named as the bone, e.g. "LeftUpperArm"; null if none.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => Search(transform, humanBoneId.ToString());

        static Transform Search(Transform t, string name)
        {
            foreach (var child in t.children)
            {
                var found = child.name == name ? child : Search(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
