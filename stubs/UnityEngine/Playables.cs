// Stand-in for the Unity engine's playable graph (UnityEngine.Playables): a graph of playables, each
// with its inputs, local time and, for a ScriptPlayable, its behaviour. Nothing runs by
// itself: the host sets the root playable's time and calls the behaviours' callbacks (OnGraphStart,
// ProcessFrame) as a director would.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>What a Playable handle points at.</summary>
    internal sealed class PlayableNode
    {
        internal PlayableGraph Graph;
        internal readonly List<Playable> Inputs = new List<Playable>();
        internal bool HasOutput;
        internal double Time;
        internal PlayableBehaviour Behaviour;

        internal static PlayableNode Create(PlayableGraph graph, int inputCount, PlayableBehaviour behaviour)
        {
            var node = new PlayableNode { Graph = graph, Behaviour = behaviour };
            for (int i = 0; i < inputCount; i++)
            {
                node.Inputs.Add(Playable.Null);
            }
            graph.Nodes.Add(node);
            return node;
        }
    }

    /// <summary>The exposed references a graph resolves (what a director holds in Unity).</summary>
    public sealed class ExposedReferenceTable : IExposedPropertyTable
    {
        private readonly Dictionary<PropertyName, Object> _values = new Dictionary<PropertyName, Object>();

        public void SetReferenceValue(PropertyName id, Object value) { _values[id] = value; }

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = _values.TryGetValue(id, out var value);
            return value;
        }
    }

    public struct PlayableGraph
    {
        private sealed class Data
        {
            internal readonly List<PlayableNode> Nodes = new List<PlayableNode>();
            internal readonly ExposedReferenceTable Resolver = new ExposedReferenceTable();
        }

        private Data _data;

        internal List<PlayableNode> Nodes { get { return _data.Nodes; } }

        public static PlayableGraph Create()
        {
            return new PlayableGraph { _data = new Data() };
        }

        public IExposedPropertyTable GetResolver()
        {
            return _data.Resolver;
        }

        /// <summary>The index-th playable, in creation order, that is no other playable's input.</summary>
        public Playable GetRootPlayable(int index)
        {
            foreach (var node in _data.Nodes)
            {
                if (node.HasOutput) continue;
                if (index-- == 0) return new Playable(node);
            }
            return Playable.Null;
        }

        /// <summary>Makes source the destination's input at destinationInputPort.</summary>
        public bool Connect(Playable source, int sourceOutputPort, Playable destination, int destinationInputPort)
        {
            // sourceOutputPort is ignored in this stub, unlike Unity, where it picks which output
            // port of the source is connected.
            destination.Node.Inputs[destinationInputPort] = source;
            source.Node.HasOutput = true;
            return true;
        }
    }

    /// <summary>
    /// FrameData carries no values in this stub, unlike Unity, where it reports the frame's delta
    /// time, weight and other evaluation details to ProcessFrame.
    /// </summary>
    public struct FrameData
    {
    }

    public struct Playable
    {
        internal readonly PlayableNode Node;

        internal Playable(PlayableNode node)
        {
            Node = node;
        }

        public static Playable Null { get { return default(Playable); } }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(PlayableNode.Create(graph, inputCount, null));
        }

        public PlayableGraph GetGraph() { return Node.Graph; }
        public int GetInputCount() { return Node.Inputs.Count; }
        public Playable GetInput(int inputPort) { return Node.Inputs[inputPort]; }
        public double GetTime() { return Node.Time; }
        public void SetTime(double value) { Node.Time = value; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour Copy()
        {
            return (PlayableBehaviour)MemberwiseClone();
        }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private readonly PlayableNode _node;

        private ScriptPlayable(PlayableNode node)
        {
            _node = node;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(PlayableNode.Create(graph, inputCount, new T()));
        }

        /// <summary>The playable's behaviour is a copy of template.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return new ScriptPlayable<T>(PlayableNode.Create(graph, inputCount, template == null ? new T() : template.Copy()));
        }

        public T GetBehaviour()
        {
            return (T)_node.Behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable._node);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.Node != null && !(playable.Node.Behaviour is T))
                throw new InvalidCastException("The playable's behaviour is not a " + typeof(T).Name);
            return new ScriptPlayable<T>(playable.Node);
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        /// <summary>Seconds; unbounded unless an asset says otherwise.</summary>
        public virtual double duration { get { return double.PositiveInfinity; } }
    }
}
