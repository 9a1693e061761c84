// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimationClip (Unity engine): the animator keeps its parameters,
// triggers, layer weights and the state each layer is in. There are no clips, so nothing plays by itself; a state
// entered by Play reports a clip of the same name.
// A state's animation events come from controller data: the field `controller` names Resources/<controller>.json, an
// object of state names, each { "trigger": "T", "events": [ { "time": 0.3, "function": "OnFire", "param": 1 } ] }
// (trigger, events and param optional). Setting trigger T enters that state from any state and uses the trigger up;
// Play enters it too, unless it is playing already. Once the state has played `time` seconds (game time times speed),
// the event is sent to the animator's GameObject as SendMessage(function, param) would (a string or number param).
// Leaving the state drops the events not yet sent.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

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
        // Resources path of the controller data (see the top of the file); none: no state sends events.
        public string controller;
        // Lists rather than dictionaries, so an Instantiate copy gets its own (the copy takes over list contents).
        List<(string name, object value)> parameters = new List<(string, object)>();
        string baseState;                                  // the base layer's state, null until a Play
        List<float> layerWeights = new List<float> { 1f };  // the base layer weighs 1; a layer exists once given a weight
        float stateTime;                                   // seconds the base state has played
        int eventsSent;                                    // events of the base state sent so far

        class AnimEvent { public float time; public string function; public object param; }
        class State { public string trigger; public List<AnimEvent> events = new List<AnimEvent>(); }
        static readonly Dictionary<string, Dictionary<string, State>> controllers = new Dictionary<string, Dictionary<string, State>>();
        static readonly List<Animator> playing = new List<Animator>(); // animators whose state still has events to send

        static Dictionary<string, State> Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (controllers.TryGetValue(path, out var found)) return found;
            var states = new Dictionary<string, State>();
            TextAsset text = Resources.Load<TextAsset>(path);
            if (text != null)
                foreach (JsonProperty s in JsonDocument.Parse(text.text).RootElement.EnumerateObject())
                {
                    var state = new State();
                    if (s.Value.TryGetProperty("trigger", out JsonElement t)) state.trigger = t.GetString();
                    if (s.Value.TryGetProperty("events", out JsonElement evs))
                        foreach (JsonElement e in evs.EnumerateArray())
                        {
                            object param = null;
                            if (e.TryGetProperty("param", out JsonElement p))
                                param = p.ValueKind == JsonValueKind.String ? p.GetString()
                                    : p.TryGetInt32(out int i) ? i : (object)p.GetSingle();
                            state.events.Add(new AnimEvent { time = e.GetProperty("time").GetSingle(), function = e.GetProperty("function").GetString(), param = param });
                        }
                    state.events.Sort((a, b) => a.time.CompareTo(b.time));
                    states[s.Name] = state;
                }
            return controllers[path] = states;
        }

        static Animator() { Engine.animationStep += Step; }

        // After Update, as Unity's animation update: the states move on and send the events they have reached.
        static void Step()
        {
            foreach (Animator a in playing.ToArray())
            {
                State state = null;
                if (a.destroyed || !a.isActiveAndEnabled || a.baseState == null || !Load(a.controller).TryGetValue(a.baseState, out state) || a.eventsSent >= state.events.Count)
                {
                    playing.Remove(a);
                    continue;
                }
                a.stateTime += Time.deltaTime * a.speed;
                while (a.eventsSent < state.events.Count && state.events[a.eventsSent].time <= a.stateTime)
                {
                    AnimEvent e = state.events[a.eventsSent++];
                    string at = a.baseState;
                    a.gameObject.SendMessage(e.function, e.param);
                    if (a.baseState != at) break; // the event moved the animator to another state
                }
            }
        }

        void Enter(string stateName)
        {
            baseState = stateName;
            stateTime = 0f;
            eventsSent = 0;
            var states = Load(controller);
            if (states != null && states.TryGetValue(stateName, out State state) && state.events.Count > 0 && !playing.Contains(this))
                playing.Add(this);
        }

        void SetParameter(string name, object value)
        {
            int i = parameters.FindIndex(p => p.name == name);
            if (i < 0) parameters.Add((name, value)); else parameters[i] = (name, value);
        }
        public void SetBool(string name, bool value) { SetParameter(name, value); }
        public void SetInteger(string name, int value) { SetParameter(name, value); }
        public void SetFloat(string name, float value) { SetParameter(name, value); }
        // A trigger stays set until ResetTrigger, unless a state of the controller data is entered by it.
        public void SetTrigger(string name)
        {
            var states = Load(controller);
            string target = states?.FirstOrDefault(s => s.Value.trigger == name).Key;
            if (target != null) { Enter(target); SetParameter(name, false); }
            else SetParameter(name, true);
        }
        public void ResetTrigger(string name) { SetParameter(name, false); }

        // Plays the state on the base layer (the layer Play picks when none is named); the state already playing goes on.
        public void Play(string stateName) { if (stateName != baseState) Enter(stateName); }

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
