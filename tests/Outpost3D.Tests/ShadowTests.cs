/*
 * Checks the shadow engine and its math helpers. The first test wires the ShadowGenTV static
 * fields before creating the engine, then adds a flat terrain and a mesh and reads back the effect
 * parameters after a series of updates. The remaining tests check the Gaussian blur weights, the
 * left-handed look-at and orthographic matrices, the matrix inverse and the bounding box corners
 * on small hand-worked inputs.
 */
using System.Linq;
using MTV3D65;
using ShadowGen;
using Xunit;

namespace Outpost3D.Tests
{
    public class ShadowTests
    {
        [Fact]
        public void ShadowUpdateSendsRisingSplitsAndTheCurrentSplitToTheEffects()
        {
            // As Form1.InitializeShadowGen joins it: static engine fields, engine, mapping, objects.
            TVEngine tv = new TVEngine();
            TVScene scene = new TVScene();
            ShadowGenTV.TV = tv;
            ShadowGenTV.Scene = scene;
            ShadowGenTV.Globals = new TVGlobals();
            ShadowGenTV.ScreenFor2D = new TVScreen2DImmediate();
            ShadowGenTV.Maths = new TVMathLibrary();
            tv.GetCamera().SetPosition(160, 150, 10);
            tv.GetCamera().SetLookAt(160, 0, 160);

            TVRenderSurface colorBuffer = scene.CreateRenderSurfaceEx(-1, -1, CONST_TV_RENDERSURFACEFORMAT.TV_TEXTUREFORMAT_DEFAULT, true, true, 1);
            ShadowGenEngine shadows = new ShadowGenEngine(colorBuffer.GetTexture());
            shadows.InitDirShadowMapping(1024, new TV_3DVECTOR(0.8f, -1.0f, 0.5f), ShadowGenEngine.GaussianBlurMode.Tap9, 4);
            shadows.SetUpdateTime = 7.0f;
            shadows.ShadowFarPlane = 2000.0f;
            TVLandscape land = scene.CreateLandscape();
            land.CreateFlat(320, 320, 0);
            shadows.AddTerrain(land, false);
            TVMesh mesh = scene.CreateMeshBuilder("Unit:Scout");
            mesh.SetPosition(100, 5, 100);
            shadows.AddMesh(mesh, false);

            // After nine updates the engine is expected to have published four rising split
            // distances and four light matrices, and to report 3 as the current split.
            for (int frame = 0; frame < 9; frame++)
                shadows.Update();

            TVShader shadow = scene.Shaders.First(s => s.GetName() == "Shadows Mesh");
            float[] splits = (float[])shadow.GetEffectParam("g_fSplitDistances");
            Assert.Equal(4, splits.Length);
            for (int i = 1; i < splits.Length; i++)
                Assert.True(splits[i] > splits[i - 1]);
            Assert.True(splits[0] > tv.GetCamera().GetNearPlane());
            Assert.Equal(3.0f, shadow.GetEffectParam("g_fCurrentSplit"));
            // The split index is published only under its float name; an int parameter of the same
            // meaning is expected to be absent.
            Assert.Null(shadow.GetEffectParam("g_nCurrentSplit"));
            TV_3DMATRIX[] fitted = (TV_3DMATRIX[])shadow.GetEffectParam("g_mLightViewProj");
            Assert.Equal(4, fitted.Length);

            // The same direction at twice the length, set later: the next rebuild fits the same light box.
            shadows.Light_Dir0Direction = new TV_3DVECTOR(1.6f, -2.0f, 1.0f);
            for (int frame = 0; frame < 8; frame++)
                shadows.Update();
            Assert.Equal(fitted, (TV_3DMATRIX[])shadow.GetEffectParam("g_mLightViewProj"));
        }

        [Fact]
        public void BlurWeightsCountingTheCentreOnceAndTheOthersTwiceSumToOne()
        {
            // Form1 blurs with Tap9.
            const int taps = 9;
            float[] weights, offsets;
            GaussianKernel.GetFastWeights(taps, GaussianKernel.IdealStandardDeviation(taps), out weights, out offsets);
            // With 9 taps, integer division gives 1 + 8 / 4 = 3 weights: the centre weight and two
            // paired ones.
            Assert.Equal(1 + (taps - 1) / 4, weights.Length);
            // The kernel is symmetric, so each weight after the first stands for both sides of the
            // centre and is counted twice.
            Assert.Equal(1.0f, weights[0] + 2 * weights.Skip(1).Sum(), 4);
            Assert.All(offsets.Skip(1), o => Assert.InRange(o, -0.5f, 0.5f));
        }

        [Fact]
        public void LookAtMovesTheEyeToTheOriginAndTheTargetOntoPositiveZ()
        {
            TV_3DMATRIX view = MathHelpers.MatrixLookAtLH(new TV_3DVECTOR(0, 10, 0), new TV_3DVECTOR(0, 10, 5), new TV_3DVECTOR(0, 1, 0));
            // Row vector (0, 10, 5, 1) times the view matrix.
            Assert.Equal(0, 10 * view.m21 + 5 * view.m31 + view.m41, 4);
            Assert.Equal(0, 10 * view.m22 + 5 * view.m32 + view.m42, 4);
            Assert.Equal(5, 10 * view.m23 + 5 * view.m33 + view.m43, 4);
        }

        [Fact]
        public void OrthographicProjectionMapsTheDepthRangeOntoZeroToOne()
        {
            TV_3DMATRIX proj = MathHelpers.MatrixOrthoLH(200, 100, -50, 150);
            // Near -50 and far 150 give a depth span of 200. So m33 = 1/200 and m43 = 50/200 =
            // 0.25, and z = -50 maps to -0.25 + 0.25 = 0.
            Assert.Equal(0, -50 * proj.m33 + proj.m43, 4);
            Assert.Equal(1, 150 * proj.m33 + proj.m43, 4);
            // m11 = 2/200 and m22 = 2/100, so half the width (100) and half the height (50) each
            // map to 1.
            Assert.Equal(1, 100 * proj.m11, 4);
            Assert.Equal(1, 50 * proj.m22, 4);
        }

        [Fact]
        public void AMatrixTimesItsInverseIsTheIdentity()
        {
            TV_3DMATRIX view = MathHelpers.MatrixLookAtLH(new TV_3DVECTOR(3, 7, -2), new TV_3DVECTOR(1, 0, 4), new TV_3DVECTOR(0, 1, 0));
            TV_3DMATRIX m = view * MathHelpers.MatrixOrthoLH(40, 30, 1, 90);
            // A look-at times an orthographic matrix gives a general affine matrix, so the inverse
            // is tested on more than a pure rotation or scale.
            TV_3DMATRIX product = m * MathHelpers.MatrixInverse(m);
            float[] expected = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            float[] actual = { product.m11, product.m12, product.m13, product.m14, product.m21, product.m22, product.m23, product.m24,
                               product.m31, product.m32, product.m33, product.m34, product.m41, product.m42, product.m43, product.m44 };
            // The entries are compared in row-major order from m11 to m44, each to four decimal
            // places.
            for (int i = 0; i < 16; i++)
                Assert.Equal(expected[i], actual[i], 4);
        }

        [Fact]
        public void SceneBoxGrowsByMergeAndGivesItsEightCorners()
        {
            CBoundingBox box = new CBoundingBox();
            box.Merge(new TV_3DVECTOR(1, 2, 3));
            box.Merge(new TV_3DVECTOR(-4, 5, 0));
            box.Merge(new TV_3DVECTOR(0, 0, 0));
            box.ConstructEverything();
            // The minimum takes x -4 from the second point and y 0 and z 0 from the third. The
            // maximum takes (1, 5, 3). Corner 0 is the minimum and corner 7 is the maximum.
            Assert.Equal(new TV_3DVECTOR(-4, 0, 0), box.Vertices[0]);
            Assert.Equal(new TV_3DVECTOR(1, 5, 3), box.Vertices[7]);
            // All eight corners are distinct because the box has a nonzero extent on every axis.
            Assert.Equal(8, box.Vertices.Distinct().Count());
        }
    }
}
