// Stand-in for the 3D engine (namespace MTV3D65), which cannot be had: the scene and what it
// makes. Meshes are boxes that draw their wireframe outline; a landscape is a flat height field;
// shaders and render surfaces keep what is set on them but run no effect code.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MTV3D65
{
    public class TVScene
    {
        private readonly List<TVMesh> _meshes = new List<TVMesh>();
        private readonly List<TVLandscape> _landscapes = new List<TVLandscape>();
        private readonly List<TVShader> _shaders = new List<TVShader>();

        /// <summary>Every shader this scene has made, in order.</summary>
        public IList<TVShader> Shaders
        {
            get { return _shaders.AsReadOnly(); }
        }

        public TVMesh CreateMeshBuilder(string name = "")
        {
            TVMesh mesh = new TVMesh(name);
            _meshes.Add(mesh);
            return mesh;
        }

        public TVLandscape CreateLandscape(string name = "")
        {
            TVLandscape landscape = new TVLandscape();
            _landscapes.Add(landscape);
            return landscape;
        }

        public TVShader CreateShader(string name)
        {
            TVShader shader = new TVShader(name);
            _shaders.Add(shader);
            return shader;
        }

        /// <summary>
        /// In this stub useDepth and format are ignored, and every surface is a 32-bit
        /// System.Drawing bitmap with no depth buffer, while the engine honours both.
        /// </summary>
        public TVRenderSurface CreateRenderSurface(int width, int height, bool useDepth, CONST_TV_RENDERSURFACEFORMAT format)
        {
            return new TVRenderSurface(width, height, false);
        }

        /// <summary>With useMainBufferSize (or a size of -1) the surface follows the viewport's size.</summary>
        public TVRenderSurface CreateRenderSurfaceEx(int width, int height, CONST_TV_RENDERSURFACEFORMAT format, bool useDepth, bool useMainBufferSize, float scale)
        {
            return new TVRenderSurface(width, height, useMainBufferSize || width < 0);
        }

        /// <summary>
        /// Here the cube surface is a single size-by-size bitmap, not six faces, so StartCubeRender
        /// draws every face into the same picture.
        /// </summary>
        public TVRenderSurface CreateCubeRenderSurface(int size, bool useDepth, CONST_TV_RENDERSURFACEFORMAT format, string name)
        {
            return new TVRenderSurface(size, size, false);
        }

        /// <summary>
        /// Does nothing here, whereas the engine masks which colour channels drawing writes.
        /// </summary>
        public void SetColorWriteEnable(bool r, bool g, bool b, bool a) { }

        public void SetBackgroundColor(float r, float g, float b)
        {
            TVEngine.Current.BackgroundColor = Color.FromArgb(new TVGlobals().RGBA(r, g, b, 1));
        }

        /// <summary>
        /// Casts a ray from the main camera through the pixel: with landscapes false it hits the
        /// nearest mesh that has collision enabled, else the nearest landscape.
        /// </summary>
        public TVCollisionResult MousePick(int x, int y, bool landscapes)
        {
            TVCamera camera = TVEngine.Current.GetCamera();
            TV_3DVECTOR origin = camera.GetPosition();
            TV_3DVECTOR ray = camera.Ray(x, y, TVEngine.Current.Screen.Bitmap.Size);
            TVCollisionResult result = new TVCollisionResult();
            float nearest = float.MaxValue, distance;
            if (landscapes)
            {
                foreach (TVLandscape landscape in _landscapes)
                    if (landscape.Hit(origin, ray, out distance) && distance < nearest)
                    {
                        nearest = distance;
                        result = new TVCollisionResult(null, origin + ray * distance);
                    }
            }
            else
            {
                foreach (TVMesh mesh in _meshes)
                    if (mesh.CollisionEnabled && mesh.Hit(origin, ray, out distance) && distance < nearest)
                    {
                        nearest = distance;
                        result = new TVCollisionResult(mesh, origin + ray * distance);
                    }
            }
            return result;
        }

        /// <summary>Slab test of a ray against an axis-aligned box; distance along the ray to the entry point.</summary>
        internal static bool HitBox(TV_3DVECTOR origin, TV_3DVECTOR ray, TV_3DVECTOR min, TV_3DVECTOR max, out float distance)
        {
            float[] o = { origin.x, origin.y, origin.z }, d = { ray.x, ray.y, ray.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            float enter = 0, leave = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                leave = Math.Min(leave, Math.Max(t1, t2));
            }
            distance = enter;
            return enter <= leave;
        }
    }

    public class TVCollisionResult
    {
        private readonly TVMesh _mesh;
        private readonly TV_3DVECTOR? _impact;

        internal TVCollisionResult() { }
        internal TVCollisionResult(TVMesh mesh, TV_3DVECTOR impact) { _mesh = mesh; _impact = impact; }

        public bool IsCollision() { return _impact.HasValue; }
        public TVMesh GetCollisionMesh() { return _mesh; }
        public TV_3DVECTOR GetCollisionImpact() { return _impact.GetValueOrDefault(); }
    }

    /// <summary>A box mesh: CreateBox gives its size, a model loaded with LoadTVM is a unit box.</summary>
    public class TVMesh
    {
        private readonly string _name;
        private string _tag = "";
        private TV_3DVECTOR _position, _rotation, _scale = new TV_3DVECTOR(1, 1, 1), _size = new TV_3DVECTOR(1, 1, 1);
        private int _color = Color.Gray.ToArgb(), _boundingBoxColor = Color.White.ToArgb();
        private bool _showBoundingBox;
        private int _texture, _material;
        private TVShader _shader;
        internal bool CollisionEnabled = true;

        internal TVMesh(string name) { _name = name; }

        public string GetMeshName() { return _name; }
        public string GetTag() { return _tag; }
        public void SetTag(string tag) { _tag = tag; }
        /// <summary>
        /// The file is not read in this stub, so any model becomes a unit box, where the engine
        /// loads the model's geometry.
        /// </summary>
        public void LoadTVM(string file, bool flag) { _size = new TV_3DVECTOR(1, 1, 1); }
        public void CreateBox(float width, float height, float depth) { _size = new TV_3DVECTOR(width, height, depth); }
        public void SetPosition(float x, float y, float z) { _position = new TV_3DVECTOR(x, y, z); }
        public TV_3DVECTOR GetPosition() { return _position; }
        public void SetRotation(float x, float y, float z) { _rotation = new TV_3DVECTOR(x, y, z); }
        public TV_3DVECTOR GetRotation() { return _rotation; }
        public void SetScale(float x, float y, float z) { _scale = new TV_3DVECTOR(x, y, z); }
        public void SetTexture(int texture) { _texture = texture; }
        public void SetMaterial(int material) { _material = material; }
        /// <summary>
        /// Lighting mode, cull mode and frustum culling are ignored here, and since meshes are
        /// outlines, every edge is drawn.
        /// </summary>
        public void SetLightingMode(CONST_TV_LIGHTINGMODE mode) { }
        public void SetCollisionEnable(bool enable) { CollisionEnabled = enable; }
        public void SetColor(int color, bool flag) { _color = color; }
        public void SetCullMode(CONST_TV_CULLING cull) { }
        public void EnableFrustumCulling(bool enable, bool flag) { }
        public void SetShader(TVShader shader) { _shader = shader; }

        public void ShowBoundingBox(bool show, int color = -1)
        {
            _showBoundingBox = show;
            _boundingBoxColor = color;
        }

        public bool IsBoundingBoxVisible() { return _showBoundingBox; }

        /// <summary>The world box, centred on the position.</summary>
        public void GetBoundingBox(ref TV_3DVECTOR min, ref TV_3DVECTOR max, bool local = false)
        {
            TV_3DVECTOR half = new TV_3DVECTOR(_size.x * _scale.x, _size.y * _scale.y, _size.z * _scale.z) * 0.5f;
            min = (local ? new TV_3DVECTOR() : _position) - half;
            max = (local ? new TV_3DVECTOR() : _position) + half;
        }

        internal bool Hit(TV_3DVECTOR origin, TV_3DVECTOR ray, out float distance)
        {
            TV_3DVECTOR min = new TV_3DVECTOR(), max = new TV_3DVECTOR();
            GetBoundingBox(ref min, ref max);
            return TVScene.HitBox(origin, ray, min, max, out distance);
        }

        /// <summary>Draws the outline of the box, turned by its yaw; a mesh with a shader attached draws nothing (no effects run).</summary>
        public void Render()
        {
            if (_shader != null)
                return;
            TV_3DVECTOR half = new TV_3DVECTOR(_size.x * _scale.x, _size.y * _scale.y, _size.z * _scale.z) * 0.5f;
            double yaw = _rotation.y * Math.PI / 180;
            float cos = (float)Math.Cos(yaw), sin = (float)Math.Sin(yaw);
            TV_3DVECTOR[] corners = new TV_3DVECTOR[8];
            for (int i = 0; i < 8; i++)
            {
                float x = (i & 1) == 0 ? -half.x : half.x, y = (i & 2) == 0 ? -half.y : half.y, z = (i & 4) == 0 ? -half.z : half.z;
                corners[i] = _position + new TV_3DVECTOR(x * cos + z * sin, y, z * cos - x * sin);
            }
            int color = _showBoundingBox ? _boundingBoxColor : _color;
            for (int i = 0; i < 8; i++)
                for (int bit = 1; bit < 8; bit <<= 1)
                    if ((i & bit) == 0)
                        Canvas.Current.Line3D(corners[i], corners[i | bit], color);
        }
    }

    public class TVMiniMesh
    {
        /// <summary>
        /// In this stub mini meshes, actors and particle systems draw nothing, and a mini mesh
        /// reports an empty box at the origin, where the engine renders them and measures their
        /// geometry.
        /// </summary>
        public void SetShader(TVShader shader) { }
        public void Render() { }
        public void GetBoundingBox(ref TV_3DVECTOR min, ref TV_3DVECTOR max) { min = max = new TV_3DVECTOR(); }
    }

    public class TVActor
    {
        public void SetShader(TVShader shader) { }
        public void Render() { }
    }

    public class TVParticleSystem
    {
        /// <summary>
        /// Always zero here, so callers see no emitters.
        /// </summary>
        public int GetEmitterCount() { return 0; }
        public void SetBillboardShader(int emitter, TVShader shader) { }
        public void Render() { }
    }

    /// <summary>A flat height field from (0, altitude, 0) to (width, altitude, depth).</summary>
    public class TVLandscape
    {
        private float _width, _depth, _altitude;
        private int _texture, _material;
        private TVShader _shader;

        public void CreateFlat(float width, float depth, float altitude)
        {
            _width = width;
            _depth = depth;
            _altitude = altitude;
        }

        public float GetHeight(float x, float z) { return _altitude; }
        public void SetTexture(int texture) { _texture = texture; }
        public void SetMaterial(int material) { _material = material; }
        public void SetShader(TVShader shader) { _shader = shader; }

        public void GetBoundingBox(ref TV_3DVECTOR min, ref TV_3DVECTOR max)
        {
            min = new TV_3DVECTOR(0, _altitude, 0);
            max = new TV_3DVECTOR(_width, _altitude, _depth);
        }

        internal bool Hit(TV_3DVECTOR origin, TV_3DVECTOR ray, out float distance)
        {
            distance = Math.Abs(ray.y) > 1e-9f ? (_altitude - origin.y) / ray.y : -1;
            TV_3DVECTOR point = origin + ray * distance;
            return distance > 0 && point.x >= 0 && point.x <= _width && point.z >= 0 && point.z <= _depth;
        }

        /// <summary>Draws its border and a 16 by 16 grid of lines; with a shader attached it draws nothing.</summary>
        public void Render()
        {
            if (_shader != null)
                return;
            int color = Color.DarkOliveGreen.ToArgb();
            for (int i = 0; i <= 16; i++)
            {
                Canvas.Current.Line3D(new TV_3DVECTOR(_width * i / 16, _altitude, 0), new TV_3DVECTOR(_width * i / 16, _altitude, _depth), color);
                Canvas.Current.Line3D(new TV_3DVECTOR(0, _altitude, _depth * i / 16), new TV_3DVECTOR(_width, _altitude, _depth * i / 16), color);
            }
        }
    }

    /// <summary>Keeps its effect parameters by name; the effect code itself is never compiled.</summary>
    public class TVShader
    {
        private readonly string _name;
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<string> _textureOrder = new List<string>();
        private string _effect, _technique;

        internal TVShader(string name) { _name = name; }

        public string GetName() { return _name; }

        /// <summary>The value last set under the name, or null.</summary>
        public object GetEffectParam(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) ? value : null;
        }

        internal IEnumerable<int> BoundTextures()
        {
            foreach (string name in _textureOrder)
                yield return (int)_parameters[name];
        }

        public void CreateFromEffectString(string effect) { _effect = effect; }
        /// <summary>
        /// In this stub defines are kept among the effect parameters, so GetEffectParam returns
        /// them, whereas the engine uses them when compiling the effect.
        /// </summary>
        public void AddDefine(string name, string value) { _parameters[name] = value; }
        public void Destroy() { }
        public void SetTechnique(string technique) { _technique = technique; }
        /// <summary>
        /// Passes cannot be turned off here, since no effect runs.
        /// </summary>
        public void SetPassEnable(int pass, bool enable) { }
        public void SetEffectParamFloat(string name, float value) { _parameters[name] = value; }
        /// <summary>
        /// Here count is ignored and the whole array is copied, as for the matrix array below,
        /// where the engine sets only the first count values.
        /// </summary>
        public void SetEffectParamFloatArray(string name, float[] values, int count) { _parameters[name] = (float[])values.Clone(); }
        public void SetEffectParamVector2(string name, TV_2DVECTOR value) { _parameters[name] = value; }
        public void SetEffectParamVector3(string name, TV_3DVECTOR value) { _parameters[name] = value; }
        public void SetEffectParamVector4(string name, TV_4DVECTOR value) { _parameters[name] = value; }
        public void SetEffectParamMatrixArray(string name, TV_3DMATRIX[] values, int count) { _parameters[name] = (TV_3DMATRIX[])values.Clone(); }

        public void SetEffectParamTexture(string name, int texture)
        {
            if (!_textureOrder.Contains(name))
                _textureOrder.Add(name);
            _parameters[name] = texture;
        }
    }

    /// <summary>An off-screen target with its own bitmap and camera; between StartRender and EndRender everything is drawn into it.</summary>
    public class TVRenderSurface
    {
        internal readonly Canvas Canvas;
        private readonly bool _followsViewport;
        private readonly int _texture;
        private Color _background = Color.Black;

        internal TVRenderSurface(int width, int height, bool followsViewport)
        {
            Canvas = new Canvas(width, height, new TVCamera());
            _followsViewport = followsViewport;
            _texture = TextureStore.Add(this);
        }

        public void SetNewCamera(TVCamera camera) { Canvas.Camera = camera; }
        public TVCamera GetCamera() { return Canvas.Camera; }
        public int GetTexture() { return _texture; }
        public void SetBackgroundColor(int color) { _background = Color.FromArgb(color); }
        /// <summary>
        /// Cube-map properties and Destroy do nothing in this stub, and the surface's texture id
        /// stays valid.
        /// </summary>
        public void SetCubeMapProperties(bool enable, TV_3DVECTOR position) { }
        public void Destroy() { }

        /// <summary>Starts drawing into the surface; it is cleared first unless keepContents.</summary>
        public void StartRender(bool keepContents = false)
        {
            if (_followsViewport)
            {
                TVViewport view = TVEngine.Current.GetViewport();
                Canvas.Resize(view.GetWidth(), view.GetHeight());
            }
            if (!keepContents)
                Canvas.Graphics.Clear(_background);
            Canvas.Active = Canvas;
        }

        public void EndRender() { Canvas.Active = null; }
        public void StartCubeRender(int face, bool flag) { StartRender(flag); }
        public void EndCubeRender(int face) { EndRender(); }
    }

    public class TVPath
    {
        private readonly List<TV_3DVECTOR> _nodes = new List<TV_3DVECTOR>();

        public void AddNode(TV_3DVECTOR node) { _nodes.Add(node); }
        public TV_3DVECTOR GetNode(int index) { return _nodes[index]; }
        public int GetNodeCount() { return _nodes.Count; }
    }
}
