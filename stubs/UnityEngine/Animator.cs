// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimationClip (Unity engine): the animator keeps its parameters,
// triggers, layer weights and the state each layer is in. There are no controllers or clips, so nothing plays by itself and
// no transition fires; a state entered by Play reports a clip of the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; }
        internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Lists rather than dictionaries, so an Instantiate copy gets its own (the copy takes over list contents).
        List<(string name, object value)> parameters = new List<(string, object)>();
        string baseState;                                  // the base layer's state, null until a Play
        List<float> layerWeights = new List<float> { 1f };  // the base layer weighs 1; a layer exists once given a weight

        void SetParameter(string name, object value)
        {
            int i = parameters.FindIndex(p => p.name == name);
            if (i < 0) parameters.Add((name, value)); else parameters[i] = (name, value);
        }
        public void SetBool(string name, bool value) { SetParameter(name, value); }
        public void SetInteger(string name, int value) { SetParameter(name, value); }
        public void SetFloat(string name, float value) { SetParameter(name, value); }
        // A trigger stays set until ResetTrigger: no transition consumes it.
        public void SetTrigger(string name) { SetParameter(name, true); }
        public void ResetTrigger(string name) { SetParameter(name, false); }

        // Plays the state on the base layer (the layer Play picks when none is named).
        public void Play(string stateName) { baseState = stateName; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            string state = layerIndex == 0 ? baseState : null;
            return state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(new AnimationClip { name = state }) };
        }

        public int layerCount { get { return layerWeights.Count; } }
        public void SetLayerWeight(int layerIndex, float weight)
        {
            while (layerWeights.Count <= layerIndex) layerWeights.Add(0f);
            layerWeights[layerIndex] = weight;
        }
    }
}
