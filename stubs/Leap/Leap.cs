// Stand-in for the Leap Motion device and its C# API (namespace Leap): the members the touchless
// scripts call. The device is not here: the host builds the frames (hands, pointables, gestures)
// and feeds them with Controller.SetFrame(frame); the controller is connected while it does.
// Coordinates are Leap's: millimetres, right-handed, origin on the device, x right, y up,
// z toward the user.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Leap
{
    public class Vector
    {
        public float x, y, z;

        public Vector() { }

        public Vector(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector Zero { get { return new Vector(0, 0, 0); } }

        public float Magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        // Angle about the y axis from the -z axis (straight away from the user), positive to the right.
        public float Yaw { get { return (float)Math.Atan2(x, -z); } }

        // Angle about the x axis from the -z axis, positive upward.
        public float Pitch { get { return (float)Math.Atan2(y, -z); } }

        public static Vector operator -(Vector a, Vector b) { return new Vector(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector operator +(Vector a, Vector b) { return new Vector(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector operator *(Vector a, float s) { return new Vector(a.x * s, a.y * s, a.z * s); }

        // Into Unity's left-handed frame: z flips, millimetres are kept and nothing is added, so a
        // difference of two positions (the only caller's use) stays that difference.
        public UnityEngine.Vector3 ToUnityTranslated() { return new UnityEngine.Vector3(x, y, 0 - z); }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public class Hand
    {
        public int Id { get; set; }
        public bool IsValid { get; set; }
        public Vector PalmPosition { get; set; }
        // Unit vector from the palm toward the fingers.
        public Vector Direction { get; set; }

        public Hand(int id, Vector palmPosition, Vector direction)
        {
            Id = id;
            IsValid = true;
            PalmPosition = palmPosition;
            Direction = direction;
        }

        public static Hand Invalid
        {
            get { return new Hand(-1, Vector.Zero, Vector.Zero) { IsValid = false }; }
        }
    }

    // A frame's list of items: an index past its end gives an invalid item, as the device does.
    public class LeapList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly Func<T> invalid;
        private readonly Func<T, bool> isValid;

        protected LeapList(Func<T> invalid, Func<T, bool> isValid)
        {
            this.invalid = invalid;
            this.isValid = isValid;
        }

        public int Count { get { return items.Count; } }

        public T this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : invalid(); }
        }

        public void Add(T item) { items.Add(item); }

        // The item with the smallest key, or an invalid item when there is none.
        protected T Least(Func<T, float> key)
        {
            T result = invalid();
            foreach (T item in items)
                if (!isValid(result) || key(item) < key(result))
                    result = item;
            return result;
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class HandList : LeapList<Hand>
    {
        public HandList() : base(() => Hand.Invalid, h => h.IsValid) { }

        // The hand with the smallest palm x, or an invalid hand when there is none.
        public Hand Leftmost { get { return Least(h => h.PalmPosition.x); } }

        public Hand Rightmost { get { return Least(h => -h.PalmPosition.x); } }
    }

    public class Pointable
    {
        public enum Zone
        {
            ZONE_NONE, ZONE_HOVERING, ZONE_TOUCHING,
            ZONENONE = ZONE_NONE, ZONEHOVERING = ZONE_HOVERING, ZONETOUCHING = ZONE_TOUCHING
        }

        public int Id { get; set; }
        public bool IsValid { get; set; }
        public Vector StabilizedTipPosition { get; set; }
        public Zone TouchZone { get; set; }
        // +1 at the far edge of the hovering zone, 0 on the touch surface, -1 deep inside it.
        public float TouchDistance { get; set; }

        public Pointable(int id, Vector stabilizedTipPosition, Zone touchZone, float touchDistance)
        {
            Id = id;
            IsValid = true;
            StabilizedTipPosition = stabilizedTipPosition;
            TouchZone = touchZone;
            TouchDistance = touchDistance;
        }

        public static Pointable Invalid
        {
            get { return new Pointable(-1, Vector.Zero, Zone.ZONE_NONE, 0) { IsValid = false }; }
        }
    }

    public class PointableList : LeapList<Pointable>
    {
        public PointableList() : base(() => Pointable.Invalid, p => p.IsValid) { }

        // The tip furthest from the user (smallest z), or an invalid pointable when there is none.
        public Pointable Frontmost { get { return Least(p => p.StabilizedTipPosition.z); } }
    }

    public class Gesture
    {
        public enum GestureType
        {
            TYPE_INVALID, TYPE_SWIPE, TYPE_CIRCLE,
            TYPEINVALID = TYPE_INVALID, TYPESWIPE = TYPE_SWIPE, TYPECIRCLE = TYPE_CIRCLE
        }

        public enum GestureState
        {
            STATE_INVALID, STATE_START, STATE_UPDATE, STATE_STOP,
            STATEINVALID = STATE_INVALID, STATESTART = STATE_START, STATEUPDATE = STATE_UPDATE,
            STATESTOP = STATE_STOP
        }

        // One motion keeps its Id over the frames that report it.
        public int Id { get; set; }
        public GestureType Type { get; set; }
        public GestureState State { get; set; }
        // The frame holding the gesture: Frame.Add sets it.
        public Frame Frame { get; set; }
        // The hands that made it.
        public HandList Hands { get; private set; }
        public bool IsValid { get { return Type != GestureType.TYPE_INVALID && State != GestureState.STATE_INVALID; } }

        // Data of the kinds: read through SwipeGesture and CircleGesture.
        protected Vector position = Vector.Zero, startPosition = Vector.Zero, center = Vector.Zero;
        protected float progress, radius;

        public Gesture(int id, GestureType type, GestureState state, params Hand[] hands)
        {
            Id = id;
            Type = type;
            State = state;
            Hands = new HandList();
            foreach (Hand h in hands)
                Hands.Add(h);
        }

        // A view of another gesture as a given kind; a gesture of another kind gives an invalid one.
        protected Gesture(Gesture g, GestureType kind)
        {
            Id = g.Id;
            Type = g.Type == kind ? kind : GestureType.TYPE_INVALID;
            State = g.State;
            Frame = g.Frame;
            Hands = g.Hands;
            position = g.position;
            startPosition = g.startPosition;
            center = g.center;
            progress = g.progress;
            radius = g.radius;
        }
    }

    public class SwipeGesture : Gesture
    {
        public SwipeGesture(int id, GestureState state, Vector startPosition, Vector position, params Hand[] hands)
            : base(id, GestureType.TYPE_SWIPE, state, hands)
        {
            this.startPosition = startPosition;
            this.position = position;
        }

        public SwipeGesture(Gesture gesture) : base(gesture, GestureType.TYPE_SWIPE) { }

        public Vector StartPosition { get { return startPosition; } }

        // Where the swipe is now.
        public Vector Position { get { return position; } }
    }

    public class CircleGesture : Gesture
    {
        public CircleGesture(int id, GestureState state, Vector center, float radius, float progress, params Hand[] hands)
            : base(id, GestureType.TYPE_CIRCLE, state, hands)
        {
            this.center = center;
            this.radius = radius;
            this.progress = progress;
        }

        public CircleGesture(Gesture gesture) : base(gesture, GestureType.TYPE_CIRCLE) { }

        public Vector Center { get { return center; } }

        public float Radius { get { return radius; } }

        // Turns made so far: 1 is one full circle.
        public float Progress { get { return progress; } }
    }

    public class GestureList : LeapList<Gesture>
    {
        public GestureList()
            : base(() => new Gesture(-1, Gesture.GestureType.TYPE_INVALID, Gesture.GestureState.STATE_INVALID), g => g.IsValid) { }
    }

    // The box above the device in which hands are tracked; NormalizePoint maps it onto 0..1.
    public class InteractionBox
    {
        public Vector Center { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Depth { get; set; }

        public InteractionBox(Vector center, float width, float height, float depth)
        {
            Center = center;
            Width = width;
            Height = height;
            Depth = depth;
        }

        // A box 240 mm wide and high, 150 mm deep, centred 200 mm above the device.
        public InteractionBox() : this(new Vector(0, 200, 0), 240, 240, 150) { }

        // (0,0,0) is the left, bottom, far corner and (1,1,1) the right, top, near one.
        public Vector NormalizePoint(Vector position, bool clamp = true)
        {
            Vector n = new Vector(
                (position.x - Center.x) / Width + 0.5f,
                (position.y - Center.y) / Height + 0.5f,
                (position.z - Center.z) / Depth + 0.5f);
            if (clamp)
            {
                n.x = Math.Clamp(n.x, 0, 1);
                n.y = Math.Clamp(n.y, 0, 1);
                n.z = Math.Clamp(n.z, 0, 1);
            }
            return n;
        }
    }

    public class Frame
    {
        private static long lastId;
        private GestureList gestures = new GestureList();

        public long Id { get; set; }
        public HandList Hands { get; private set; }
        public PointableList Pointables { get; private set; }
        public InteractionBox InteractionBox { get; set; }

        // Frames are numbered upward as the device does.
        public Frame()
        {
            Id = ++lastId;
            Hands = new HandList();
            Pointables = new PointableList();
            InteractionBox = new InteractionBox();
        }

        public GestureList Gestures() { return gestures; }

        // Host side: build the frame by adding what the device sees; each returns the frame.
        public Frame Add(Hand hand) { Hands.Add(hand); return this; }

        public Frame Add(Pointable pointable) { Pointables.Add(pointable); return this; }

        public Frame Add(Gesture gesture)
        {
            gesture.Frame = this;
            gestures.Add(gesture);
            return this;
        }

        // The same frame seen by a controller that enabled only some kinds of gestures.
        internal Frame Filtered(HashSet<Gesture.GestureType> enabled)
        {
            Frame f = (Frame)MemberwiseClone();
            f.gestures = new GestureList();
            foreach (Gesture g in gestures)
                if (enabled.Contains(g.Type))
                    f.gestures.Add(g);
            return f;
        }
    }

    public class Controller
    {
        private static Frame current;
        private readonly HashSet<Gesture.GestureType> enabledGestures = new HashSet<Gesture.GestureType>();

        // Host side: the frame the device delivers now; null disconnects the device.
        public static void SetFrame(Frame frame) { current = frame; }

        // Connected from the first frame fed until SetFrame(null).
        public bool IsConnected { get { return current != null; } }

        // Gestures are reported only for the kinds enabled on this controller.
        public void EnableGesture(Gesture.GestureType type) { enabledGestures.Add(type); }

        // The latest frame, or an empty one while no device is connected.
        public Frame Frame() { return (current ?? new Frame()).Filtered(enabledGestures); }
    }
}
