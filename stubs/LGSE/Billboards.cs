// Stand-in for the studio engine's static billboards (LGSE.Billboards): textured quads whose vertices a
// subclass fills, drawn with vertex colours.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LGSE.Billboards
{
    /// <summary>A billboard corner: position, texture coordinate (Offset) and colour.</summary>
    public struct BillboardVertex : IVertexType
    {
        public Vector3 Position;
        public Vector2 Offset;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;
    }

    /// <summary>Four vertices per billboard (top-left, bottom-left, bottom-right, top-right), two triangles each.</summary>
    public class BillboardStatic
    {
        protected BillboardVertex[] particles;
        protected int nBillboards;
        protected VertexBuffer verts;

        readonly GraphicsDevice graphicsDevice;
        readonly IndexBuffer indices;
        readonly BasicEffect effect;

        public BillboardStatic(GraphicsDevice graphicsDevice, ContentManager content, Texture2D texture, Vector2 billboardSize, Vector3[] particlePositions)
        {
            this.graphicsDevice = graphicsDevice;
            nBillboards = particlePositions.Length;
            particles = new BillboardVertex[nBillboards * 4];
            short[] index = new short[nBillboards * 6];
            for (int i = 0; i < nBillboards; i++)
            {
                Vector3 p = particlePositions[i];
                float w = billboardSize.X / 2, h = billboardSize.Y;
                particles[i * 4] = new BillboardVertex { Position = p + new Vector3(-w, h, 0), Offset = new Vector2(0, 0), Color = Color.White };
                particles[i * 4 + 1] = new BillboardVertex { Position = p + new Vector3(-w, 0, 0), Offset = new Vector2(0, 1), Color = Color.White };
                particles[i * 4 + 2] = new BillboardVertex { Position = p + new Vector3(w, 0, 0), Offset = new Vector2(1, 1), Color = Color.White };
                particles[i * 4 + 3] = new BillboardVertex { Position = p + new Vector3(w, h, 0), Offset = new Vector2(1, 0), Color = Color.White };
                int v = i * 4;
                index[i * 6] = (short)v; index[i * 6 + 1] = (short)(v + 1); index[i * 6 + 2] = (short)(v + 2);
                index[i * 6 + 3] = (short)v; index[i * 6 + 4] = (short)(v + 2); index[i * 6 + 5] = (short)(v + 3);
            }
            verts = new VertexBuffer(graphicsDevice, BillboardVertex.VertexDeclaration, particles.Length, BufferUsage.WriteOnly);
            verts.SetData(particles);
            indices = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, index.Length, BufferUsage.WriteOnly);
            indices.SetData(index);
            effect = new BasicEffect(graphicsDevice) { TextureEnabled = true, VertexColorEnabled = true, Texture = texture };
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Draw(Matrix view, Matrix projection)
        {
            effect.View = view;
            effect.Projection = projection;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            // Seen from either side.
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.SetVertexBuffer(verts);
            graphicsDevice.Indices = indices;
            effect.CurrentTechnique.Passes[0].Apply();
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, nBillboards * 2);
        }
    }
}
