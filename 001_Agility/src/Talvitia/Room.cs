using System;
using System.Collections.Generic;
using System.Linq;
using LevelContentPipeline;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Talvitia
{
    /// <summary>
    /// An in-game area with instances and more.
    /// </summary>
    public class Room
    {
        /// <summary>
        /// Events are combined with +=, so each Set call adds a handler and none replaces another.
        /// </summary>
        EventHandler
            startEvent,
            tickEvent,
            drawEvent;
        /// <summary>
        /// Every constructed room appends itself here, and its index is its position in this list.
        /// </summary>
        public static List<Room> rooms = new List<Room>();
        public static Room current { get; private set; }
        private static int currentIndex = 0;
        private static int nextIndex = 0;
        private bool init;
        private bool persist;
        private int index;
        private int tick;

        public static Color basicColor = new Color(63, 23, 25);

        public string name;
        private PipeLevel pipeLevel;
        public Color backgroundColor;

        public Layer.type[] layerTypes;
        public Layer[] layers;

        public List<GameObject> instances = new List<GameObject>();

        public int defaultSpriteLayer;
        public int defaultCollisionLayer;

        /// <summary>
        /// Basic constructor for a room object, sets persist, the background color,
        /// and layers, then gets added to the rooms list.
        /// </summary>
        public Room(string name, bool persistent, Color backgroundColor, Layer.type[] layerTypes, int defaultSpriteLayer, int defaultCollisionLayer)
        {
            this.name = name;

            init = false;
            this.persist = persistent;
            this.index = rooms.Count();

            this.defaultSpriteLayer = defaultSpriteLayer;
            this.defaultCollisionLayer = defaultCollisionLayer;

            this.layerTypes = layerTypes;
            this.backgroundColor = backgroundColor;

            rooms.Add(this);
        }

        /// <summary>
        /// Builds a room from level data; layers are created only later, when the room first
        /// becomes current.
        /// </summary>
        public Room(PipeLevel level)
        {
            name = level.name;

            init         = false;
            this.persist = level.persistent;
            this.index   = rooms.Count();

            this.defaultSpriteLayer    = level.defaultSpriteLayer;
            this.defaultCollisionLayer = level.defaultCollisionLayer;

            this.layerTypes = new Layer.type[level.layerCount];
            for (int i = 0; i < layerTypes.Length; i++)
            {
                // A layer of neither kind keeps the enum's default value.
                if (level.layers[i] is PipeObjectLayer) layerTypes[i] = Layer.type.Sprite;
                if (level.layers[i] is PipeTileLayer) layerTypes[i] = Layer.type.Tile;
            }
            this.backgroundColor = level.backgroundColor;

            pipeLevel = level;
            rooms.Add(this);
        }

        public static Room Add(string path)
        {
            return new Room(AGTalvitia.talvitia.Content.Load<PipeLevel>(path));
        }

        /// <summary>
        /// Allows retrieving the current room as an integer.
        /// </summary>
        public static int GetCurrentIndex()
        {
            return currentIndex;
        }

        public Layer GetLayerByName(string name)
        {
            foreach (Layer layer in layers)
            {
                // Names are compared without regard to case; null when nothing matches.
                if (layer.name.ToLower() == name.ToLower()) return layer;
            }
            return null;
        }

        public int GetLayerIndexByName(string name)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i].name.ToLower() == name.ToLower()) return i;
            }
            // Falls back to the default sprite layer when no name matches.
            return defaultSpriteLayer;
        }

        /// <summary>
        /// Only records the target; the change takes effect on the next Initialize call.
        /// </summary>
        public static void Goto(int next_room)
        {
            nextIndex = next_room;
        }

        /// <summary>
        /// House keeping function that's run before the next update cycle happens.
        /// (Only if a room change is pending).
        /// </summary>
        public static bool Initialize()
        {
            // A nextIndex of -1 marks that no change is pending, so repeat calls do nothing until
            // Goto is called again.
            if (nextIndex >= 0 && nextIndex < rooms.Count())
            {
                currentIndex = nextIndex;
                nextIndex = -1;

                Room oldRoom = current;
                List<GameObject> keptInstances = new List<GameObject>();

                if (rooms.Count() > 0) current = rooms[currentIndex];

                if (current != null && oldRoom != null)
                {
                    // Iterates backwards because entries are removed in place. Null slots left by
                    // InstanceDestroy are purged here.
                    for (int i = oldRoom.instances.Count() - 1; i >= 0; i--)
                    {
                        GameObject go = oldRoom.instances[i];
                        if (go == null)
                        {
                            oldRoom.instances.RemoveAt(i);
                            continue;
                        }

                        // Persistent instances always move on. Other instances stay only if the
                        // old room itself persists.
                        if (go.persist)
                        {
                            keptInstances.Add(go);
                            oldRoom.instances.RemoveAt(i);
                        }
                        else if (!oldRoom.persist)
                        {
                            oldRoom.instances.RemoveAt(i);
                        }
                    }

                    // A non-persistent room is reset, so returning to it rebuilds its layers and
                    // re-creates its level objects.
                    if (!oldRoom.persist)
                    {
                        oldRoom.tick = 0;
                        oldRoom.init = false;
                    }

                    // A kept instance moves to the layer in the new room with the same name as its
                    // old layer, or to the default sprite layer. If names repeat, the last match
                    // wins.
                    for (int i = 0; i < keptInstances.Count(); i++)
                    {
                        // Reads the old room's layers, so this has to run before anything rebuilds
                        // or clears them. The default layer -1 has no name there.
                        string keptLayerName = keptInstances[i].layer >= 0 ? oldRoom.layers[keptInstances[i].layer].name : null;

                        keptInstances[i].layer = current.defaultSpriteLayer;

                        if (current.pipeLevel != null)
                        {
                            for (int l = 0; l < current.pipeLevel.layers.Count; l++)
                            {
                                if (current.pipeLevel.layers[l].name == keptLayerName)
                                {
                                    keptInstances[i].layer = l;
                                }
                            }
                        }

                        current.instances.Add(keptInstances[i]);
                    }
                }

                // Layers and level objects are built only once per activation of the room. A
                // persistent room skips this on later visits and keeps its instances.
                if (!current.init)
                {
                    current.layers = new Layer[current.layerTypes.Length];
                    for (int i = 0; i < current.layerTypes.Length; i++)
                    {
                        switch (current.layerTypes[i])
                        {
                            case Layer.type.Sprite:
                                current.layers[i] = new LayerSprite();

                                if (current.pipeLevel != null)
                                {
                                    // The cast assumes the level layer at this index is an object
                                    // layer, matching how layerTypes was filled.
                                    PipeObjectLayer pipeObjLayer = (PipeObjectLayer)current.pipeLevel.layers[i];

                                    current.layers[i].name = pipeObjLayer.name;

                                    foreach (PipeObject po in pipeObjLayer.objects)
                                    {
                                        // Level objects are created only while the layers are
                                        // being built, and the layer index is passed through.
                                        current.InstanceCreateFromIndex(po.index, po.X, po.Y, i, po.customString);
                                    }
                                }
                                break;

                            case Layer.type.Tile:
                                if (current.pipeLevel == null)
                                {
                                    // A tile layer in a room with no level data gets an empty
                                    // placeholder.
                                    current.layers[i] = new LayerTile("ERROR", 0, 0, 0, 0, new int[0]);
                                    current.layers[i].name = "New Layer";
                                }
                                else
                                {
                                    PipeTileLayer pipeTileLayer = (PipeTileLayer)current.pipeLevel.layers[i];

                                    current.layers[i] = new LayerTile(pipeTileLayer.texturePath,
                                        pipeTileLayer.tileWidth,
                                        pipeTileLayer.tileHeight,
                                        pipeTileLayer.width,
                                        pipeTileLayer.height,
                                        pipeTileLayer.tileGrid);
                                    current.layers[i].name = pipeTileLayer.name;
                                }
                                break;
                        }
                    }
                    current.init = true;
                }

                // Sounds are cleared and a collection forced on every room change, before the
                // start event runs.
                AGSound.Clear();
                GC.Collect();
                current.OnStart();

                return true;
            }
            return false;
        }

        public int GetTick()
        {
            return tick;
        }

        public void AdvanceTick()
        {
            tick++;
        }

        public void OnTick()
        {
            //Run events
            tickEvent?.Invoke(this, EventArgs.Empty);
        }
        public void SetTickEvent(EventHandler handler)
        {
            tickEvent += handler;
        }

        public void OnDraw()
        {
            //Run events
            drawEvent?.Invoke(this, EventArgs.Empty);
        }
        public void SetDrawEvent(EventHandler handler)
        {
            drawEvent += handler;
        }

        /// <summary>
        /// Invokes the room's start event.
        /// If an event responds to it, it will be ran.
        /// </summary>
        public void OnStart()
        {
            //Run events
            startEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Adds an event to be ran when the room is changed to this current one.
        /// </summary>
        /// <param name="handler">Event to be ran (i.e. HandlerClass.HandlerMethod )</param>
        public void SetStartEvent(EventHandler handler)
        {
            startEvent += handler;
        }

        /// <summary>
        /// <para>Changes whether or not a room should stay alive after it has been changed away from.
        ///       If meant to be persistent, will stay in "limbo" in order to be changed back to or from.</para>
        /// <para>If a room is not persistent, its non-persistent instances are removed on exiting.
        ///       Persistent instances are always moved to the next room.</para>
        /// </summary>
        /// <param name="persist">Whether or not the current room should be left persistent</param>
        public void SetPersist(bool persist)
        {
            this.persist = persist;
        }

        /// <summary>
        /// Checks the room for a specific instance.
        /// Quite good for checking if an object exists.
        /// </summary>
        /// <param name="gameObject">Takes an actual instantiated object, to see if it exists and if it's alive (not destroyed).
        ///    If this is null, returns false.</param>
        /// <returns>True if the instance was found.</returns>
        public bool InstanceExists(GameObject gameObject)
        {
            // A null argument never matches, even though the list may hold null slots.
            if (gameObject == null) return false;
            foreach (GameObject go in instances)
            {
                if (gameObject == go) return true;
            }
            return false;
        }
        /// <summary>
        /// Checks the room for an instance of a certain object type.
        /// Quite good for checking if an object exists.
        /// </summary>
        /// <returns>True if an instance was found.</returns>
        public bool InstanceExists<T>() where T : GameObject
        {
            foreach (GameObject go in instances)
            {
                // Matches subclasses too, since the is operator is used.
                if (go is T) return true;
            }
            return false;
        }
        /// <summary>
        /// Retrieves the first instance in the room that matches the object type.
        /// Good for manipulating instances that only have one at the time.
        /// </summary>
        /// <returns>Null if no instances were found. Or the given instance as an object type.</returns>
        public T InstanceGetFirst<T>() where T : GameObject
        {
            foreach (GameObject go in instances)
            {
                if (go is T) return (T)go;
            }
            return null;
        }

        /// <summary>
        /// Returns an instance that's been created and had its create event
        /// run through. To be stored for variable manipulation, if desired; otherwise just drop it
        /// as it still exists within the engine.
        /// </summary>
        /// <param name="x">Starting x position of the instance in the room.</param>
        /// <param name="y">Starting y position of the instance in the room.</param>
        /// <returns>Generic object type for where the object was created.</returns>
        public T InstanceCreate<T>(int x, int y, int Layer = -1, string customString = "") where T : GameObject, new()
        {
            // The instance joins the list before its create event runs, so handlers can find it in
            // the room.
            T go = new T();

            //Setting passed variables as class variables, for internal engine sake and user ease of access.
            go.X = x;
            go.Y = y;
            // The default of -1 is stored as given and is not mapped to a real layer.
            go.layer = Layer;
            go.customString = customString;

            instances.Add(go);

            //Start set variables and run start events
            go.DCreate?.Invoke();
            return go;
        }

        /// <summary>
        /// Returns an instance that's been created from an object index and had its create event
        /// run through. To be stored for variable manipulation, if desired; otherwise just drop it
        /// as it still exists within the engine.
        /// </summary>
        /// <param name="Index">Object index to reference.</param>
        /// <param name="x">Starting x position of the instance in the room.</param>
        /// <param name="y">Starting y position of the instance in the room.</param>
        /// <returns>The object that was created.</returns>
        public GameObject InstanceCreateFromIndex(int Index, int x, int y, int layer = -1, string customString = "")
        {
            GameObject go = AGTalvitia.talvitia.GameObjectFromIndex(Index);

            //Setting passed variables as class variables, for internal engine sake and user ease of access.
            go.X = x;
            go.Y = y;
            go.layer = layer;
            go.customString = customString;

            instances.Add(go);

            //Start set variables and run start events
            go.DCreate?.Invoke();
            return go;
        }

        /// <summary>
        /// Returns true/false of an object having been destroyed or not.
        /// </summary>
        /// <param name="instance">Instance to destroy</param>
        /// <returns>Whether or not the instance has been removed.</returns>
        public bool InstanceDestroy(GameObject instance)
        {
            for (int i = 0; i < instances.Count(); i++)
            {
                if (instances[i] == instance) //Search the room for the instance
                {
                    instances[i].DDestroy?.Invoke();
                    // The slot is set to null rather than removed, so indexes stay stable during
                    // iteration. Nulls are purged on the next room change.
                    instances[i] = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true/false of an object having been destroyed or not.
        /// </summary>
        /// <param name="instance">Instance's index</param>
        /// <returns>Whether or not the instance has been removed.</returns>
        public bool InstanceDestroy(int instance)
        {
            // Only the upper bound is checked; a negative index throws. An already destroyed slot
            // holds null and gives false.
            if (instances.Count() > instance && instances[instance] != null) //Search the room for the instance
            {
                instances[instance].DDestroy?.Invoke();
                instances[instance] = null;
                return true;
            }
            return false;
        }
    }
}
