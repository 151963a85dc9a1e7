// Stand-in for the 3D engine (namespace MTV3D65), which cannot be had. It renders nothing in 3D:
// it keeps the state the project sets, times real frames, draws 2D boxes, lines, textures, text
// and the wireframe outlines of meshes into a back-buffer bitmap with System.Drawing, and paints
// that bitmap onto the render window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MTV3D65
{
    /// <summary>A bitmap to draw into, seen through a camera: the screen or a render surface.</summary>
    internal class Canvas
    {
        internal static Canvas Active;

        internal Bitmap Bitmap;
        internal Graphics Graphics;
        internal TVCamera Camera;

        internal Canvas(int width, int height, TVCamera camera)
        {
            Camera = camera;
            Resize(width, height);
        }

        internal static Canvas Current
        {
            get { return Active ?? TVEngine.Current.Screen; }
        }

        internal void Resize(int width, int height)
        {
            if (Bitmap != null && Bitmap.Width == width && Bitmap.Height == height)
                return;
            if (Graphics != null) Graphics.Dispose();
            if (Bitmap != null) Bitmap.Dispose();
            Bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            Graphics = Graphics.FromImage(Bitmap);
        }

        internal void Line3D(TV_3DVECTOR a, TV_3DVECTOR b, int color)
        {
            PointF pa, pb;
            if (Camera.ProjectSegment(a, b, Bitmap.Size, out pa, out pb))
                using (Pen pen = new Pen(Color.FromArgb(color)))
                    Graphics.DrawLine(pen, pa, pb);
        }
    }

    public class TVEngine
    {
        internal static TVEngine Current;

        private Control _window;
        private readonly TVCamera _camera = new TVCamera();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private double _lastFrame;
        private float _elapsed;
        internal Color BackgroundColor = Color.Black;
        internal Canvas Screen;

        public TVEngine()
        {
            Current = this;
            Screen = new Canvas(800, 600, _camera);
        }

        /// <summary>Binds the engine to the window whose handle is given; its client area is the viewport.</summary>
        public void Init3DWindowed(IntPtr windowHandle)
        {
            _window = Control.FromHandle(windowHandle);
        }

        public TVViewport GetViewport()
        {
            Size size = _window != null ? _window.ClientSize : Screen.Bitmap.Size;
            return new TVViewport(Math.Max(1, size.Width), Math.Max(1, size.Height));
        }

        public TVCamera GetCamera()
        {
            return _camera;
        }

        public void Clear(bool keepColor)
        {
            TVViewport view = GetViewport();
            Screen.Resize(view.GetWidth(), view.GetHeight());
            if (!keepColor)
                Screen.Graphics.Clear(BackgroundColor);
        }

        /// <summary>Ends the frame: paints the back buffer onto the window and times the frame.</summary>
        public void RenderToScreen()
        {
            if (_window != null && _window.IsHandleCreated && !_window.IsDisposed)
                using (Graphics g = _window.CreateGraphics())
                    g.DrawImageUnscaled(Screen.Bitmap, 0, 0);
            double now = _clock.Elapsed.TotalMilliseconds;
            _elapsed = (float)(now - _lastFrame);
            _lastFrame = now;
        }

        /// <summary>Milliseconds the previous frame took.</summary>
        public float TimeElapsed()
        {
            return _elapsed;
        }

        public float AccurateTimeElapsed()
        {
            return _elapsed;
        }

        internal Control Window
        {
            get { return _window; }
        }
    }

    public class TVViewport
    {
        private readonly int _width, _height;
        internal TVViewport(int width, int height) { _width = width; _height = height; }
        public int GetWidth() { return _width; }
        public int GetHeight() { return _height; }
    }

    /// <summary>A perspective camera: position, look-at, field of view in degrees, near and far plane.</summary>
    public class TVCamera
    {
        private static readonly TV_3DVECTOR Up = new TV_3DVECTOR(0, 1, 0);
        private TV_3DVECTOR _position;
        private TV_3DVECTOR _lookAt = new TV_3DVECTOR(0, 0, 1);
        private float _fieldOfView = 60, _nearPlane = 1, _farPlane = 1000;
        private TV_3DMATRIX _matrix, _projection;

        public TV_3DVECTOR GetPosition() { return _position; }
        public TV_3DVECTOR GetLookAt() { return _lookAt; }
        public float GetFieldOfView() { return _fieldOfView; }
        public float GetNearPlane() { return _nearPlane; }
        public float GetFarPlane() { return _farPlane; }

        /// <summary>Moves the camera; it keeps looking in the same direction.</summary>
        public void SetPosition(float x, float y, float z)
        {
            TV_3DVECTOR direction = _lookAt - _position;
            _position = new TV_3DVECTOR(x, y, z);
            _lookAt = _position + direction;
        }

        public void SetLookAt(float x, float y, float z)
        {
            _lookAt = new TV_3DVECTOR(x, y, z);
        }

        /// <summary>Pitch (x) and yaw (y) in degrees; 0,0,0 looks along +z.</summary>
        public void SetRotation(float x, float y, float z)
        {
            double pitch = x * Math.PI / 180, yaw = y * Math.PI / 180;
            _lookAt = _position + new TV_3DVECTOR((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
        }

        public void SetViewFrustum(float fieldOfView, float farPlane, float nearPlane)
        {
            _fieldOfView = fieldOfView;
            _farPlane = farPlane;
            _nearPlane = nearPlane;
        }

        /// <summary>
        /// In this stub both matrices are stored but never read, and projection always comes from
        /// position, look-at and field of view. The engine renders through matrices set this way.
        /// </summary>
        public void SetMatrix(TV_3DMATRIX matrix) { _matrix = matrix; }
        public void SetCustomProjection(TV_3DMATRIX projection) { _projection = projection; }

        private void Basis(out TV_3DVECTOR forward, out TV_3DVECTOR right, out TV_3DVECTOR up)
        {
            forward = (_lookAt - _position).Normal();
            right = Up.Cross(forward).Normal();
            if (right.Dot(right) == 0) right = new TV_3DVECTOR(1, 0, 0);
            up = forward.Cross(right);
        }

        private float Focal(Size view)
        {
            return (float)(view.Height * 0.5 / Math.Tan(_fieldOfView * Math.PI / 360));
        }

        /// <summary>Camera space: x right, y up, z forward.</summary>
        private TV_3DVECTOR ToCamera(TV_3DVECTOR point)
        {
            TV_3DVECTOR f, r, u, d = point - _position;
            Basis(out f, out r, out u);
            return new TV_3DVECTOR(d.Dot(r), d.Dot(u), d.Dot(f));
        }

        private PointF ToScreen(TV_3DVECTOR c, Size view)
        {
            float focal = Focal(view);
            return new PointF(view.Width * 0.5f + c.x * focal / c.z, view.Height * 0.5f - c.y * focal / c.z);
        }

        internal bool Project(TV_3DVECTOR point, Size view, out PointF screen)
        {
            TV_3DVECTOR c = ToCamera(point);
            screen = c.z >= _nearPlane ? ToScreen(c, view) : PointF.Empty;
            return c.z >= _nearPlane;
        }

        /// <summary>Projects a segment, clipped at the near plane; false when it lies wholly behind it.</summary>
        internal bool ProjectSegment(TV_3DVECTOR a, TV_3DVECTOR b, Size view, out PointF pa, out PointF pb)
        {
            TV_3DVECTOR ca = ToCamera(a), cb = ToCamera(b);
            pa = pb = PointF.Empty;
            if (ca.z < _nearPlane && cb.z < _nearPlane)
                return false;
            if (ca.z < _nearPlane)
                ca = ca + (cb - ca) * ((_nearPlane - ca.z) / (cb.z - ca.z));
            else if (cb.z < _nearPlane)
                cb = cb + (ca - cb) * ((_nearPlane - cb.z) / (ca.z - cb.z));
            pa = ToScreen(ca, view);
            pb = ToScreen(cb, view);
            return true;
        }

        /// <summary>The unit direction of the ray from the camera through a pixel.</summary>
        internal TV_3DVECTOR Ray(float x, float y, Size view)
        {
            TV_3DVECTOR f, r, u;
            Basis(out f, out r, out u);
            float focal = Focal(view);
            return (f + r * ((x - view.Width * 0.5f) / focal) + u * ((view.Height * 0.5f - y) / focal)).Normal();
        }
    }

    public class TVCameraFactory
    {
        /// <summary>The engine's main camera, the one the screen is drawn through.</summary>
        public TVCamera GetDefaultCamera()
        {
            return TVEngine.Current.GetCamera();
        }
    }

    public class TVGlobals
    {
        public int RGBA(float r, float g, float b, float a)
        {
            return Color.FromArgb(Byte(a), Byte(r), Byte(g), Byte(b)).ToArgb();
        }

        public TV_COLOR TVColor(float r, float g, float b, float a)
        {
            return new TV_COLOR(r, g, b, a);
        }

        private static int Byte(float channel)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, channel)) * 255);
        }
    }

    /// <summary>
    /// In this stub the class has no members, while the engine's math library provides vector and
    /// matrix functions.
    /// </summary>
    public class TVMathLibrary
    {
    }

    /// <summary>Every loaded image and render surface, by texture id (from 1; 0 is no texture).</summary>
    internal static class TextureStore
    {
        private static readonly List<object> Items = new List<object>();

        internal static int Add(object item)
        {
            Items.Add(item);
            return Items.Count;
        }

        internal static Bitmap Get(int id)
        {
            object item = id > 0 && id <= Items.Count ? Items[id - 1] : null;
            TVRenderSurface surface = item as TVRenderSurface;
            return surface != null ? surface.Canvas.Bitmap : item as Bitmap;
        }
    }

    public class TVTextureFactory
    {
        /// <summary>Loads an image file; an unreadable file gives a texture with no image.</summary>
        public int LoadTexture(string file, string name)
        {
            Bitmap image = null;
            try
            {
                using (Stream stream = File.OpenRead(file))
                    image = new Bitmap(stream);
            }
            catch (Exception)
            {
            }
            return TextureStore.Add(image);
        }

        public TV_TEXTURE GetTextureInfo(int texture)
        {
            Bitmap image = TextureStore.Get(texture);
            TV_TEXTURE info = new TV_TEXTURE();
            if (image != null)
            {
                info.Width = image.Width;
                info.Height = image.Height;
            }
            return info;
        }
    }

    public class TVMaterialFactory
    {
        private readonly List<float[][]> _materials = new List<float[][]>();

        /// <summary>
        /// Materials are only recorded here and nothing draws with them, whereas the engine lights
        /// meshes by their material colours.
        /// </summary>
        public int CreateMaterial(string name)
        {
            _materials.Add(new float[5][]);
            return _materials.Count;
        }

        public void SetAmbient(int material, float r, float g, float b, float a) { _materials[material - 1][0] = new[] { r, g, b, a }; }
        public void SetDiffuse(int material, float r, float g, float b, float a) { _materials[material - 1][1] = new[] { r, g, b, a }; }
        public void SetSpecular(int material, float r, float g, float b, float a) { _materials[material - 1][2] = new[] { r, g, b, a }; }
        public void SetEmissive(int material, float r, float g, float b, float a) { _materials[material - 1][3] = new[] { r, g, b, a }; }
        public void SetPower(int material, float power) { _materials[material - 1][4] = new[] { power }; }
    }

    public class TVScreen2DImmediate
    {
        /// <summary>
        /// Begin and end do nothing in this stub, so each Draw_ call paints onto the current canvas
        /// at once.
        /// </summary>
        public void Action_Begin2D() { }
        public void Action_End2D() { }
        /// <summary>
        /// The filter is ignored here, and System.Drawing scales images with its own default
        /// interpolation.
        /// </summary>
        public void Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER filter) { }

        public void Draw_Box(float x1, float y1, float x2, float y2, int color)
        {
            using (Pen pen = new Pen(Color.FromArgb(color)))
                Canvas.Current.Graphics.DrawRectangle(pen, Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(color)))
                Canvas.Current.Graphics.FillRectangle(brush, Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        public void Draw_Line(float x1, float y1, float x2, float y2, int color)
        {
            using (Pen pen = new Pen(Color.FromArgb(color)))
                Canvas.Current.Graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        public void Draw_Line3D(float x1, float y1, float z1, float x2, float y2, float z2, int color)
        {
            Canvas.Current.Line3D(new TV_3DVECTOR(x1, y1, z1), new TV_3DVECTOR(x2, y2, z2), color);
        }

        /// <summary>Draws the texture stretched over the rectangle; an unknown texture draws nothing.</summary>
        public void Draw_Texture(int texture, float x1, float y1, float x2, float y2)
        {
            Bitmap image = TextureStore.Get(texture);
            if (image != null)
                Canvas.Current.Graphics.DrawImage(image, x1, y1, x2 - x1, y2 - y1);
        }

        /// <summary>
        /// The stand-in compiles no shader: the quad shows the product of the textures bound to the
        /// shader (one texture is simply copied), stretched over the target.
        /// </summary>
        public void Draw_FullscreenQuadWithShader(TVShader shader, float u1, float v1, float u2, float v2)
        {
            // In this stub u1, v1, u2 and v2 are ignored, where the engine takes them as the
            // quad's texture coordinates. A bound texture that is the target itself is skipped.
            Bitmap target = Canvas.Current.Bitmap;
            int[] product = null;
            foreach (int texture in shader.BoundTextures())
            {
                Bitmap image = TextureStore.Get(texture);
                if (image == null || image == target)
                    continue;
                using (Bitmap scaled = new Bitmap(image, target.Size))
                {
                    int[] pixels = Pixels(scaled);
                    if (product == null)
                        product = pixels;
                    else
                        for (int i = 0; i < product.Length; i++)
                            product[i] = Multiply(product[i], pixels[i]);
                }
            }
            if (product == null)
                return;
            using (Bitmap result = new Bitmap(target.Width, target.Height))
            {
                var data = result.LockBits(new Rectangle(Point.Empty, result.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(product, 0, data.Scan0, product.Length);
                result.UnlockBits(data);
                Canvas.Current.Graphics.DrawImageUnscaled(result, 0, 0);
            }
        }

        private static int[] Pixels(Bitmap image)
        {
            var data = image.LockBits(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int[] pixels = new int[image.Width * image.Height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            image.UnlockBits(data);
            return pixels;
        }

        private static int Multiply(int a, int b)
        {
            int result = 0;
            for (int shift = 0; shift < 32; shift += 8)
                result |= ((((a >> shift) & 255) * ((b >> shift) & 255)) / 255) << shift;
            return result;
        }

        /// <summary>Projects a point through the main camera onto the screen.</summary>
        public void Math_3DPointTo2D(TV_3DVECTOR point, ref float x, ref float y)
        {
            PointF screen;
            TVEngine.Current.GetCamera().Project(point, TVEngine.Current.Screen.Bitmap.Size, out screen);
            x = screen.X;
            y = screen.Y;
        }
    }

    public class TVScreen2DText
    {
        private static readonly Graphics Measure = Graphics.FromImage(new Bitmap(1, 1));
        private readonly List<Font> _fonts = new List<Font>();
        private readonly Font _normalFont = new Font(FontFamily.GenericSansSerif, 8);

        public void Action_BeginText() { }
        public void Action_EndText() { }

        public int TextureFont_Create(string name, string family, int size, bool bold)
        {
            _fonts.Add(new Font(family, size, bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel));
            return _fonts.Count;
        }

        private Font GetFont(int font)
        {
            return font > 0 && font <= _fonts.Count ? _fonts[font - 1] : _normalFont;
        }

        public void NormalFont_DrawText(string text, float x, float y, int color, int font = 0)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(color)))
                Canvas.Current.Graphics.DrawString(text ?? "", GetFont(font), brush, x, y);
        }

        public void TextureFont_GetTextSize(string text, int font, ref float width, ref float height)
        {
            SizeF size = Measure.MeasureString(text ?? "", GetFont(font));
            width = size.Width;
            height = size.Height;
        }
    }

    public class TVAtmosphere
    {
        private int _skyTexture;
        private bool _skyEnabled, _fogEnabled;
        private TV_COLOR _fogColor;
        private float _fogStart, _fogEnd;

        public void SkySphere_SetTexture(int texture) { _skyTexture = texture; }
        public void SkySphere_Enable(bool enable) { _skyEnabled = enable; }
        public bool SkySphere_IsEnabled() { return _skyEnabled; }

        /// <summary>Shows the sky texture over the whole target, behind what is drawn next.</summary>
        public void SkySphere_Render()
        {
            Bitmap target = Canvas.Current.Bitmap;
            // Unlike the engine's sky sphere, this flat picture does not move as the camera turns.
            new TVScreen2DImmediate().Draw_Texture(_skyTexture, 0, 0, target.Width, target.Height);
        }

        /// <summary>
        /// Fog settings are stored but no drawing reads them, so nothing is fogged here, unlike the
        /// engine.
        /// </summary>
        public void Fog_Enable(bool enable) { _fogEnabled = enable; }
        public bool Fog_IsEnabled() { return _fogEnabled; }
        public void Fog_SetColor(float r, float g, float b) { _fogColor = new TV_COLOR(r, g, b, 1); }
        public void Fog_SetParameters(float start, float end) { _fogStart = start; _fogEnd = end; }
    }

    public class TVLightEngine
    {
        private readonly List<bool> _enabled = new List<bool>();
        private readonly List<TV_COLOR[]> _colors = new List<TV_COLOR[]>();
        private readonly List<TV_3DVECTOR> _directions = new List<TV_3DVECTOR>();

        /// <summary>
        /// Lights are kept but no drawing reads them, so meshes draw as flat outlines whatever
        /// lights are set or enabled.
        /// </summary>
        public int CreateDirectionalLight(TV_3DVECTOR direction, TV_COLOR ambient, TV_COLOR diffuse, TV_COLOR specular)
        {
            _directions.Add(direction);
            _colors.Add(new[] { ambient, diffuse, specular });
            _enabled.Add(true);
            return _enabled.Count;
        }

        public void EnableLight(int light, bool enable) { _enabled[light - 1] = enable; }
    }

    public class TVInputEngine
    {
        /// <summary>The mouse position relative to the render window, and whether the left button is down.</summary>
        public void GetAbsMouseState(ref int x, ref int y, ref bool leftButton)
        {
            Control window = TVEngine.Current.Window;
            Point position = window != null ? window.PointToClient(Control.MousePosition) : Control.MousePosition;
            x = position.X;
            y = position.Y;
            leftButton = (Control.MouseButtons & MouseButtons.Left) != 0;
        }
    }
}
