/*
 * Coordinates scene shadowing: a directional cascaded shadow object plus point-light shadow
 * objects, applied over a finished colour image. The constructor builds a composite effect and a
 * white-backed render surface. InitDirShadowMapping enables the directional path, and the Add and
 * Remove methods route meshes, terrain, actors, minimeshes and particles into its shadowing or
 * non-shadowing lists. Objects added while a path is disabled are not stored, so initialise first.
 * Each frame, Update renders the shadow term into Surface1, and Render draws a fullscreen quad
 * that multiplies the colour buffer by it.
 */
using System.Collections.Generic;
using MTV3D65;

namespace ShadowGen
{
    public class ShadowGenEngine
    {
        CDirShadows DirectionalShadows;
        CShadowsPoint[] PointShadows;
        /// <summary>
        /// Surface1 holds the directional shadow term and feeds Composite's Shadow1 input; the
        /// point-light pass binds Surface2 as Shadow2.
        /// </summary>
        TVRenderSurface Surface1, Surface2;
        /// <summary>
        /// Write-only; the value goes to DirectionalShadows.updateshadow and is also kept in
        /// f_SetUpdateTime.
        /// </summary>
        public float SetUpdateTime
        {
            set
            {
                f_SetUpdateTime = value;
                DirectionalShadows.updateshadow = value;
            }
        }
        private float f_SetUpdateTime;
        /// <summary>
        /// Number of filled PointShadows slots; every point-light loop stops at this count.
        /// </summary>
        int PointShadowCount = 0;
        TVShader Composite;
        /// <summary>
        /// These gate every routing method and both passes of Update; the Init methods set them to
        /// true.
        /// </summary>
        public bool EnableDirectionalShadows, EnablePointShadows;

        /// <summary>
        /// Backing value for ShadowAlpha, whose setter pushes it as ESM_DIFFUSE_SCALE to both the
        /// mesh and the actor shader of DirectionalShadows.
        /// </summary>
        private float f_ShadowAlpha = 0.8f;
        public float ShadowAlpha
        {
            set
            {
                f_ShadowAlpha = value;
                DirectionalShadows.Shadow.SetEffectParamFloat("ESM_DIFFUSE_SCALE", f_ShadowAlpha);
                DirectionalShadows.ShadowActor.SetEffectParamFloat("ESM_DIFFUSE_SCALE", f_ShadowAlpha);
            }
        }
        /// <summary>
        /// This setter and the ones below pass values straight to DirectionalShadows without
        /// checks. InitDirShadowMapping resets ExtraDistance to 700 and FarPlane to 4000, so set
        /// them after calling it.
        /// </summary>
        public float ShadowExtraDistance
        {
            set
            {
                DirectionalShadows.ExtraDistance = value;
            }
        }
        public float ShadowFarPlane
        {
            set
            {
                DirectionalShadows.FarPlane = value;
            }
        }
        public TV_3DVECTOR Light_Dir0Direction
        {
            set
            {
                DirectionalShadows.LightDirection = value;
            }
        }
        public float ShadowBias
        {
            set
            {
                DirectionalShadows.Bias = value;
            }
        }
        /// <summary>
        /// Half-texel offset in texture coordinates, recomputed from the viewport in Render.
        /// </summary>
        TV_2DVECTOR halfPixel = new TV_2DVECTOR(0, 0);
        /// <summary>
        /// ColorBuffer is the engine texture index of the already rendered scene image, bound as
        /// Composite's Color input; ShadowGenTV.Scene, TV and Globals must already be assigned.
        /// </summary>
        public ShadowGenEngine(int ColorBuffer)
        {
            DirectionalShadows = new CDirShadows();
            Composite = ShadowGenTV.Scene.CreateShader("Composite");
            // The composite passes positions through as clip-space coordinates, shifts texture
            // coordinates by halfPixel to line texels up with pixels under Direct3D 9 rules, and
            // outputs the colour multiplied by Shadow1.
            string EffectCompositeFx = "texture Color;\r\ntexture Shadow1;\r\ntexture Shadow2;\r\ntexture Shadow3;\r\n\r\nsampler colorSampler = sampler_state\r\n{\r\n    Texture = (Color);\r\n    AddressU = CLAMP;\r\n    AddressV = CLAMP;\r\n    MagFilter = LINEAR;\r\n    MinFilter = LINEAR;\r\n    Mipfilter = LINEAR;\r\n};\r\n\r\nsampler shadow1Sampler = sampler_state\r\n{\r\n    Texture = (Shadow1);\r\n    AddressU = CLAMP;\r\n    AddressV = CLAMP;\r\n    MagFilter = LINEAR;\r\n    MinFilter = LINEAR;\r\n    Mipfilter = LINEAR;\r\n};\r\n\r\nsampler shadow2Sampler = sampler_state\r\n{\r\n    Texture = (Shadow2);\r\n    AddressU = CLAMP;\r\n    AddressV = CLAMP;\r\n    MagFilter = LINEAR;\r\n    MinFilter = LINEAR;\r\n    Mipfilter = LINEAR;\r\n};\r\n\r\nsampler shadow3Sampler = sampler_state\r\n{\r\n    Texture = (Shadow3);\r\n    AddressU = CLAMP;\r\n    AddressV = CLAMP;\r\n    MagFilter = LINEAR;\r\n    MinFilter = LINEAR;\r\n    Mipfilter = LINEAR;\r\n};\r\n\r\nstruct VertexShaderInput\r\n{\r\n    float3 Position : POSITION0;\r\n    float2 TexCoord : TEXCOORD0;\r\n};\r\nstruct VertexShaderOutput\r\n{\r\n    float4 Position : POSITION0;\r\n    float2 TexCoord : TEXCOORD0;\r\n};\r\n\r\nfloat2 halfPixel;\r\nVertexShaderOutput VertexShaderFunction(VertexShaderInput input)\r\n{\r\n    VertexShaderOutput output;\r\n    output.Position = float4(input.Position,1);\r\n    output.TexCoord = input.TexCoord - halfPixel;\r\n    return output;\r\n}\r\n\r\nfloat4 PixelShaderFunction(VertexShaderOutput input) : COLOR0\r\n{\r\n    float3 diffuseColor = tex2D(colorSampler, input.TexCoord).rgb;\r\n    float3 shadow1 = tex2D(shadow1Sampler, input.TexCoord).rgb;\r\n\tfloat3 shadow2 = tex2D(shadow2Sampler, input.TexCoord).rgb;\r\n\tfloat3 shadow3 = tex2D(shadow3Sampler, input.TexCoord).rgb;\r\n    //float3 finalShadow = max(shadow1, shadow2);\r\n    return float4(diffuseColor * shadow1, 1);\r\n}\r\ntechnique Technique1\r\n{\r\n    pass Pass1\r\n    {\r\n        VertexShader = compile vs_2_0 VertexShaderFunction();\r\n        PixelShader = compile ps_2_0 PixelShaderFunction();\r\n\t\t//AlphaBlendEnable = false;\r\n    }\r\n}";
            Composite.CreateFromEffectString(EffectCompositeFx);
            // The white background makes pixels left untouched by the shadow pass multiply the
            // colour by 1. The surface uses the main camera, so it lines up with the colour image.
            Surface1 = ShadowGenTV.Scene.CreateRenderSurfaceEx(-1, -1, CONST_TV_RENDERSURFACEFORMAT.TV_RSF_AUTO, true, true, 1.0f);
            Surface1.SetNewCamera(ShadowGenTV.TV.GetCamera());
            Surface1.SetBackgroundColor(ShadowGenTV.Globals.RGBA(1, 1, 1, 1));
            Composite.SetEffectParamTexture("Shadow1", Surface1.GetTexture());
            Composite.SetEffectParamTexture("Color", ColorBuffer);
            PointShadows = new CShadowsPoint[2];
        }
        /// <summary>
        /// Cast by numeric value to CDirShadows.GaussianBlurMode, so the member order here must
        /// match that enum.
        /// </summary>
        public enum GaussianBlurMode : int
        {
            Tap17,
            Tap13,
            Tap9,
            Tap5
        }
        /// <summary>
        /// Clamps NumberOfSplits to 2..4, so 1 becomes 2 and 6 becomes 4. After CreatePSSM it
        /// applies ExtraDistance 700, FarPlane 4000 and SplitLambda 0.3.
        /// </summary>
        public void InitDirShadowMapping(int ShadowMapSize, TV_3DVECTOR LightDir, GaussianBlurMode NumOfBlurTaps, int NumberOfSplits)
        {
            if (NumberOfSplits < 2)
                NumberOfSplits = 2;
            if (NumberOfSplits > 4)
                NumberOfSplits = 4;
            DirectionalShadows.CreatePSSM(ShadowMapSize, LightDir, (CDirShadows.GaussianBlurMode)NumOfBlurTaps, true, NumberOfSplits);
            DirectionalShadows.ExtraDistance = 700.0f;
            DirectionalShadows.FarPlane = 4000.0f;
            DirectionalShadows.SplitLambda = 0.3f;
            EnableDirectionalShadows = true;
        }
        /// <summary>
        /// Fills the next free slot; LightPos and LightRange are set before Create because Create
        /// reads them.
        /// </summary>
        private void InitPointShadowMapping(int ShadowMapSize, TV_3DVECTOR LightPos, float LightRange)
        {
            PointShadows[PointShadowCount] = new CShadowsPoint();
            PointShadows[PointShadowCount].LightPos = LightPos;
            PointShadows[PointShadowCount].LightRange = LightRange;
            PointShadows[PointShadowCount].Create(ShadowMapSize);
            PointShadowCount++;
            EnablePointShadows = true;
        }
        /// <summary>
        /// Call after the scene moves and before Render. The directional pass advances its timing
        /// with AccurateTimeElapsed, draws the shadow factor into Surface1 and rebinds it as
        /// Shadow1; the point pass does the same for each light through Surface2 and Shadow2.
        /// </summary>
        public void Update()
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.Update(ShadowGenTV.TV.AccurateTimeElapsed(), ShadowGenTV.TV.GetViewport(), true);
                Surface1.StartRender(false);
                DirectionalShadows.Render();
                Surface1.EndRender();
                Composite.SetEffectParamTexture("Shadow1", Surface1.GetTexture());
            }
            if (EnablePointShadows)
            {
                for (int i = 0; i < PointShadowCount; i++)
                {
                    // Must run before Render on the same light, because it attaches the shader and
                    // selects the Shadowed technique.
                    PointShadows[i].RenderCubicDepth(ShadowGenTV.TV.GetCamera().GetPosition());
                    Surface2.StartRender(false);
                    PointShadows[i].Render();
                    Surface2.EndRender();
                    Composite.SetEffectParamTexture("Shadow2", Surface2.GetTexture());
                }
            }
        }
        /// <summary>
        /// For example, a 1024 x 768 viewport gives halfPixel (0.000488, 0.000651); the quad then
        /// covers the screen in normalised 0..1 coordinates.
        /// </summary>
        public void Render()
        {
            halfPixel.x = 0.5f / ShadowGenTV.TV.GetViewport().GetWidth();
            halfPixel.y = 0.5f / ShadowGenTV.TV.GetViewport().GetHeight();
            Composite.SetEffectParamVector2("halfPixel", halfPixel);
            ShadowGenTV.ScreenFor2D.Draw_FullscreenQuadWithShader(Composite, 0, 0, 1, 1);
        }
        /// <summary>
        /// Adds the mesh to every enabled path and widens the directional scene bounds; adding the
        /// same mesh twice lists it twice.
        /// </summary>
        public void AddMesh(TVMesh Mesh)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.Meshes.Add(Mesh);
                DirectionalShadows.AddMeshToSceneBoundingBox(Mesh);
            }
            if (EnablePointShadows)
            {
                for (int i = 0; i < PointShadowCount; i++) PointShadows[i].Meshes.Add(Mesh);
            }
        }
        /// <summary>
        /// With NoShadows true, the mesh goes only to the directional non-shadowing list; with
        /// false, this behaves like the one-argument overload.
        /// </summary>
        public void AddMesh(TVMesh Mesh, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Meshes.Add(Mesh);
                    DirectionalShadows.AddMeshToSceneBoundingBox(Mesh);
                }
                if (EnablePointShadows)
                {
                    for (int i = 0; i < PointShadowCount; i++) 
                        PointShadows[i].Meshes.Add(Mesh);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MeshesNoShadow.Add(Mesh);
                }
            }
        }
        /// <summary>
        /// Pass the same NoShadows value used when adding, since each list is searched separately;
        /// removing a mesh that is absent changes nothing.
        /// </summary>
        public void RemoveMesh(TVMesh Mesh, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Meshes.Remove(Mesh);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MeshesNoShadow.Remove(Mesh);
                }
            }
        }
        public void AddTerrain(TVLandscape Land)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.Lands.Add(Land);
                DirectionalShadows.AddLandToSceneBoundingBox(Land);
            }
        }
        
        public void AddTerrain(TVLandscape Land, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Lands.Add(Land);
                    DirectionalShadows.AddLandToSceneBoundingBox(Land);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.LandsNoShadow.Add(Land);
                }
            }
        }
        public void RemoveTerrain(TVLandscape Land, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Lands.Remove(Land);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.LandsNoShadow.Remove(Land);
                }
            }
        }
        /// <summary>
        /// Unlike meshes, terrain and minimeshes, actors do not widen the scene bounds.
        /// </summary>
        public void AddActor(TVActor Actor)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.Actors.Add(Actor);
            }
        }
        public void AddActor(TVActor Actor, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Actors.Add(Actor);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.ActorsNoShadow.Add(Actor);
                }
            }
        }
        public void RemoveActor(TVActor Actor, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.Actors.Remove(Actor);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.ActorsNoShadow.Remove(Actor);
                }
            }
        }
        
        public void AddMiniMesh(TVMiniMesh MiniMesh)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.MiniMeshes.Add(MiniMesh);
                DirectionalShadows.AddMiniMeshToSceneBoundingBox(MiniMesh);
            }
        }
        public void AddMiniMesh(TVMiniMesh MiniMesh, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MiniMeshes.Add(MiniMesh);
                    DirectionalShadows.AddMiniMeshToSceneBoundingBox(MiniMesh);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MiniMeshesNoShadow.Add(MiniMesh);
                }
            }
        }
        public void RemoveMiniMesh(TVMiniMesh MiniMesh, bool NoShadows)
        {
            if (!NoShadows)
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MiniMeshes.Remove(MiniMesh);
                }
            }
            else
            {
                if (EnableDirectionalShadows)
                {
                    DirectionalShadows.MiniMeshesNoShadow.Remove(MiniMesh);
                }
            }
        }
        /// <summary>
        /// Particle systems can only be registered as non-shadowing.
        /// </summary>
        public void AddParticleNOSHADOW(TVParticleSystem ParticleSystem)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.ParticlesNoShadow.Add(ParticleSystem);
            }
        }
        void SetShadowColor(TV_3DVECTOR ShadowColor)
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.ShadowColor = ShadowColor;
            }
        }
        /// <summary>
        /// Includes the six boxes of each point light.
        /// </summary>
        public void DebugRender()
        {
            if (EnableDirectionalShadows)
            {
                DirectionalShadows.DebugRender();
            }
            if (EnablePointShadows)
            {
                for (int i = 0; i < PointShadowCount; i++) PointShadows[i].DebugRender();
            }
        }
    }
}
