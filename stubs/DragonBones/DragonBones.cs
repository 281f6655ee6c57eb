// Stand-in for the DragonBones skeletal animation runtime: a small working replacement that builds an
// armature from a DragonBones _ske.json file (frame rate, animations with their frame events, skins),
// plays its animations and sends frame events to the component's listeners. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class EventObject
    {
        public const string FRAME_EVENT = "frameEvent";

        public string type;
        public string name;
    }

    public class SkinData
    {
        public string name;
    }

    public class AnimationData
    {
        public string name;
        // In seconds.
        public float duration;
        public int playTimes;
        internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
    }

    public class ArmatureData
    {
        public string name;
        public SkinData defaultSkin;
    }

    public class Armature
    {
        public ArmatureData armatureData;
        public Animation animation;
        public bool flipX;
        // The skin the armature shows.
        public SkinData skin;
    }

    public class AnimationState
    {
        internal readonly AnimationData data;
        private readonly int playTimes;
        private int played;

        internal AnimationState(AnimationData data, int playTimes)
        {
            this.data = data;
            this.playTimes = playTimes;
            isPlaying = true;
        }

        public string name
        {
            get { return data.name; }
        }

        public float currentTime { get; internal set; }

        public float timeScale { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        public void Stop()
        {
            isPlaying = false;
        }

        // Moves the play head on; a play count of 0 loops for ever. Each frame event passed is sent on.
        internal void Advance(float passed, Action<string> onEvent)
        {
            while (isPlaying && passed > 0)
            {
                float from = currentTime;
                float to = from + passed;
                bool wraps = to >= data.duration;
                foreach (KeyValuePair<float, string> frameEvent in data.events)
                {
                    if (frameEvent.Key >= from && (frameEvent.Key < to || (wraps && frameEvent.Key <= data.duration)))
                    {
                        onEvent(frameEvent.Value);
                    }
                }
                if (!wraps)
                {
                    currentTime = to;
                    return;
                }
                played++;
                passed = to - data.duration;
                if ((playTimes > 0 && played >= playTimes) || data.duration <= 0)
                {
                    currentTime = data.duration;
                    isPlaying = false;
                    return;
                }
                currentTime = 0;
            }
        }
    }

    public class Animation
    {
        public readonly Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();
        public readonly List<string> animationNames = new List<string>();
        public float timeScale = 1f;
        private AnimationState state;

        public bool isPlaying
        {
            get { return state != null && state.isPlaying; }
        }

        public string lastAnimationName { get; private set; } = string.Empty;

        // playTimes 0 loops, -1 takes the data's; an unknown name gives null.
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            // A null name gives null here, where DragonBones resumes the last animation or plays
            // the default one.
            if (animationName == null || !animations.TryGetValue(animationName, out AnimationData data))
            {
                return null;
            }
            state = new AnimationState(data, playTimes < 0 ? data.playTimes : playTimes);
            lastAnimationName = animationName;
            return state;
        }

        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0, string group = null)
        {
            // Plays at once without a cross-fade: fadeInTime, layer and group are ignored, unlike
            // DragonBones, which blends the new animation in over fadeInTime.
            return Play(animationName, playTimes);
        }

        public AnimationState GotoAndPlayByTime(string animationName, float time = 0f, int playTimes = -1)
        {
            AnimationState played = Play(animationName, playTimes);
            if (played != null)
            {
                played.currentTime = time;
            }
            return played;
        }

        public void Stop()
        {
            if (state != null)
            {
                state.Stop();
            }
        }

        public void Reset()
        {
            state = null;
        }

        public AnimationState lastAnimationState
        {
            get { return state; }
        }

        internal void Advance(float passed, Action<string> onEvent)
        {
            if (state != null)
            {
                state.Advance(passed * timeScale * state.timeScale, onEvent);
            }
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        // The path of a DragonBones _ske.json file under the assets folder.
        public string dragonBonesJSON;
        public string armatureName;
        public string animationName;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        private readonly Dictionary<string, ListenerDelegate<EventObject>> listeners = new Dictionary<string, ListenerDelegate<EventObject>>();

        public Armature armature { get; private set; }

        public Animation animation
        {
            get { return armature == null ? null : armature.animation; }
        }

        private void Awake()
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.dataPath, dragonBonesJSON))))
            {
                JsonElement root = document.RootElement;
                foreach (JsonElement data in root.GetProperty("armature").EnumerateArray())
                {
                    string dataName = data.GetProperty("name").GetString();
                    if (string.IsNullOrEmpty(armatureName) || armatureName == dataName)
                    {
                        armature = Build(data, root);
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(animationName))
            {
                armature.animation.Play(animationName);
            }
        }

        private static Armature Build(JsonElement data, JsonElement root)
        {
            float frameRate = (data.TryGetProperty("frameRate", out JsonElement rate) ? rate : root.GetProperty("frameRate")).GetSingle();
            Armature built = new Armature { animation = new Animation(), armatureData = new ArmatureData { name = data.GetProperty("name").GetString() } };
            List<SkinData> skinList = new List<SkinData>();
            if (data.TryGetProperty("skin", out JsonElement skins))
            {
                foreach (JsonElement skin in skins.EnumerateArray())
                {
                    skinList.Add(new SkinData { name = skin.TryGetProperty("name", out JsonElement n) ? n.GetString() : string.Empty });
                }
            }
            // The skin named "" or "default", else the first.
            built.armatureData.defaultSkin = skinList.Find(skin => skin.name == string.Empty || skin.name == "default") ?? (skinList.Count > 0 ? skinList[0] : null);
            built.skin = built.armatureData.defaultSkin;
            if (data.TryGetProperty("animation", out JsonElement animations))
            {
                foreach (JsonElement animation in animations.EnumerateArray())
                {
                    AnimationData animationData = new AnimationData
                    {
                        name = animation.GetProperty("name").GetString(),
                        duration = (animation.TryGetProperty("duration", out JsonElement d) ? d.GetSingle() : 0f) / frameRate,
                        playTimes = animation.TryGetProperty("playTimes", out JsonElement p) ? p.GetInt32() : 1
                    };
                    float at = 0f;
                    if (animation.TryGetProperty("frame", out JsonElement frames))
                    {
                        foreach (JsonElement frame in frames.EnumerateArray())
                        {
                            if (frame.TryGetProperty("events", out JsonElement events))
                            {
                                foreach (JsonElement frameEvent in events.EnumerateArray())
                                {
                                    animationData.events.Add(new KeyValuePair<float, string>(at / frameRate, frameEvent.GetProperty("name").GetString()));
                                }
                            }
                            at += frame.TryGetProperty("duration", out JsonElement length) ? length.GetSingle() : 0f;
                        }
                    }
                    built.animation.animations[animationData.name] = animationData;
                    built.animation.animationNames.Add(animationData.name);
                }
            }
            return built;
        }

        private void Update()
        {
            if (armature != null)
            {
                armature.animation.Advance(Time.deltaTime, OnFrameEvent);
            }
        }

        private void OnFrameEvent(string eventName)
        {
            // Only frame events reach listeners here; DragonBones also sends other event types,
            // such as start, loopComplete and complete, which a listener added in this stub never
            // gets.
            if (listeners.TryGetValue(EventObject.FRAME_EVENT, out ListenerDelegate<EventObject> listener) && listener != null)
            {
                listener(EventObject.FRAME_EVENT, new EventObject { type = EventObject.FRAME_EVENT, name = eventName });
            }
        }

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            listeners.TryGetValue(type, out ListenerDelegate<EventObject> existing);
            listeners[type] = existing + listener;
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (listeners.TryGetValue(type, out ListenerDelegate<EventObject> existing))
            {
                listeners[type] = existing - listener;
            }
        }

        public void Dispose(bool disposeProxy = true)
        {
            armature = null;
            listeners.Clear();
        }
    }

    public class UnityFactory
    {
        public static UnityFactory factory { get; } = new UnityFactory();

        // Makes the armature show that skin.
        public void ReplaceSkin(Armature armature, SkinData skin)
        {
            if (skin != null)
            {
                armature.skin = skin;
            }
        }
    }
}
