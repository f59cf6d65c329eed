/*
 * Keeps textured square overlay elements keyed by resource type, so there is never more than one
 * per type. Add creates or replaces the entry for a type, Update changes an existing entry in
 * place, and Remove drops entries. Every change sets the inherited IsDirty flag, and Exists lets
 * callers choose between adding and updating.
 */
using System.Collections.Generic;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;
using Type = Common.Resources.ResourceManager.Type;

namespace Common.Overlay
{
    /// <summary>
    /// Textured squares (the magnifier tile, the camera direction arrow), at most one per resource
    /// type.
    /// </summary>
    public class TexturedMeshOverlayElement : OverlayElementBase
    {
        public Dictionary<Type, TexturedMeshElement> TexturedMeshes { get; } = new Dictionary<Type, TexturedMeshElement>();

        public TexturedMeshOverlayElement(TileProviderBase tileProvider) : base(tileProvider)
        {
        }

        public bool Exists(Type type)
        {
            return TexturedMeshes.ContainsKey(type);
        }

        public void AddTexturedMeshElement(Double2 position, Texture texture, Double2 size, Double2 textureScale, float angle, Type type)
        {
            // The indexer overwrites any element already stored under the type, which keeps one
            // element per type; Dictionary.Add would throw on a repeated type instead.
            TexturedMeshes[type] = new TexturedMeshElement
            {
                Position = position,
                Texture = texture,
                Size = size,
                TextureScale = textureScale,
                Angle = angle
            };
            IsDirty = true;
        }

        /// <summary>
        /// Moves, resizes and turns an existing element; an unknown type is ignored.
        /// </summary>
        public void UpdateTexturedMeshElement(Double2 position, Double2 size, float angle, Type type)
        {
            if (TexturedMeshes.TryGetValue(type, out var element))
            {
                element.Position = position;
                element.Size = size;
                element.Angle = angle;
                // The element is flagged to be drawn again; its texture and texture scale stay as
                // they were added.
                element.ToBeDrawn = true;
                IsDirty = true;
            }
        }

        public void RemoveElements(params Type[] types)
        {
            foreach (var type in types)
            {
                TexturedMeshes.Remove(type);
            }
            // Set even when none of the types was present or no types were passed.
            IsDirty = true;
        }
    }
}
