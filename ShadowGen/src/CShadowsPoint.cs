/*
 * Renders omnidirectional shadows for one point light using a cube depth map. LightPos and
 * LightRange must be set before Create, which passes them to the effect, the cube surface and six
 * debug boxes. Each frame, RenderCubicDepth assigns the effect to every mesh in Meshes and draws
 * them into all six cube faces with the Depth technique, then switches to Shadowed. Render then
 * draws the same meshes with that shader to produce a grey shadow factor per pixel, and detaches
 * it. MoveTester and DebugRender place and draw the debug boxes.
 */
using System.Collections.Generic;
using MTV3D65;

namespace ShadowGen
{
    class CShadowsPoint
    {
        TV_3DVECTOR lightpos;
        /// <summary>
        /// World-space light position, used by Create for the cube camera and the LightPos effect
        /// parameter, and by MoveTester to centre the debug boxes.
        /// </summary>
        public TV_3DVECTOR LightPos
        {
            get { return lightpos; }
            set { lightpos = value; }
        }
        TV_3DVECTOR lightcolor;
        public TV_3DVECTOR LightColor
        {
            get { return lightcolor; }
            set { lightcolor = value; }
        }
        float lightrange;
        /// <summary>
        /// Used as a clip distance of the cube camera, as the LightRange effect parameter, and as
        /// the thickness of each debug box; MoveTester offsets the boxes by half of it.
        /// </summary>
        public float LightRange
        {
            get { return lightrange; }
            set { lightrange = value; }
        }
        /// <summary>
        /// Meshes that cast and receive this light's shadow; both RenderCubicDepth and Render walk
        /// this list, so it must not change between the two calls in one frame.
        /// </summary>
        public List<TVMesh> Meshes = new List<TVMesh>();
        /// <summary>
        /// Six translucent boxes built in Create that together outline a cube of side 2*LightRange
        /// around the light.
        /// </summary>
        TVMesh[] Tester;
        /// <summary>
        /// Cube render target whose faces hold, in the red channel, the world distance from the
        /// light to the nearest surface.
        /// </summary>
        TVRenderSurface CubicDepth;
        /// <summary>
        /// Effect holding both the Depth technique, which fills CubicDepth, and the Shadowed
        /// technique, which outputs the shadow factor; the active one is whichever RenderCubicDepth
        /// set last.
        /// </summary>
        TVShader Shadow;
        public CShadowsPoint()
        {

        }
        /// <summary>
        /// Builds everything from the current LightPos and LightRange; ShadowMapSize is the size of
        /// each cube face. The other methods dereference Shadow, CubicDepth or Tester, so they need
        /// this to have run first.
        /// </summary>
        public void Create(int ShadowMapSize)
        {
            Shadow = ShadowGenTV.Scene.CreateShader("CubicShadow_Mesh");
            // In Shadowed, the vertex stage keeps the world position and the light distance scaled
            // by BIAS 0.98, so a lit surface compares slightly nearer than its own stored depth
            // and does not shadow itself. GetShadow samples the cube along the light-to-pixel
            // direction four times, each nudged by one of the first four poissonDisk offsets times
            // TexScale, counts the samples that are nearer than that distance, and returns 1 -
            // 0.8*fraction: with 2 of 4 occluded this gives 1 - 0.8*0.5 = 0.6, and with all
            // occluded it gives 0.2. Depth writes the unscaled distance.
            string ShadowFx = "" +
        "        float4x4 World       : WORLD;\r\n" +
        "        float4x4 wViewProj   : WORLDVIEWPROJECTION;\r\n" +
		"\t\tfloat4x4 viewProj \t : VIEWPROJ;\r\n" +
        "        float4   ViewPos     : VIEWPOS;\r\n" +
        "\r\n" +    
        "        float3   LightPos;\r\n" +
		"\t\t" +
		"float3   LightColor;\r\n" +
        "        float    LightRange;\r\n" +
        "        \r\n" +
        "        float  TexScale      = 0.0002f;\r\n" +
        "        float  SubFactor     = 0.0242857f;\r\n" +
        "              \r\n" +
        "        #define NUM_SAMPLES 4\r\n" +
        "        #define BIAS        0.98 \r\n" +
        "\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "// Textures and Samplers.\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "        \r\n" +
        "        texture DiffMap      : TEXTURE0;\r\n" +
        "        texture DeepMap;\r\n" +
        "        \r\n" +
        "        sampler2D DiffSample = sampler_state\r\n" +
        "        {\r\n" +
        "                Texture = (DiffMap);\r\n" +
        "        };\r\n" +
        "        \r\n" +
        "\r\n" +
        "        samplerCUBE DeepSample = sampler_state\r\n" +
        "        {\r\n" +
        "                Texture = (DeepMap);\r\n" +
		"\t\t\t\t//MinFilter = Anisotropic;\r\n" +
		"\t\t\t\t//MagFilter = Linear;\r\n" +
		"\t\t\t\t//MipFilter = Anisotropic;\r\n" +
		"\t\t\t\t//MaxAnisotropy = 16;\r\n" +
		"\t\t\t\t//AddressU = Wrap;\r\n" +
		"\t\t\t\t//AddressV = Wrap;\r\n" +
		"\t\t\t\t//AddressW = Wrap;\r\n" +
		"\t\t\t\t//BorderColor = 0xffffffff;\r\n" +
        "        };\r\n" +
        "        \r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "// Structures.\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "        \r\n" +
        "        struct a2vp\r\n" +
        "        {\r\n" +
        "                float4 Position: POSITION0;\r\n" +
        "                float2 UV      : TEXCOORD0;\r\n" +
        "        };\r\n" +
        "        \r\n" +
        "        struct vp2fp\r\n" +
        "        {\r\n" +
        "                float4 Position: POSITION0;\r\n" +
        "                float2 UV      : TEXCOORD1; //\r\n" +
        "                float3 SmPos   : TEXCOORD3; //\r\n" +
        "                float  Deep    : TEXCOORD4; //              \r\n" +
        "        };\r\n" +
        "       \r\n" +
        "        struct fp2a\r\n" +
        "        {\r\n" +
        "                float4 Colour: COLOR0;\r\n" +
        "        };\r\n" +
        "        \r\n" +
        "                \r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "// Programs.\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "\r\n" +
        "        float3 poissonDisk[5] = \r\n" +
        "        {\r\n" +
        "        \tfloat3( 2, -1, 1 ),\r\n" +
        "        \tfloat3( 1, 2, -1 ),\r\n" +
        "            float3( 0, 0, 0),\r\n" +
        "            float3( -1, 1, 2 ),\r\n" +
        "        \tfloat3( 1, 1, 0 )\r\n" +
        "        };\r\n" +
        "\r\n" +
        "        void vp(in a2vp IN, out vp2fp OUT)\r\n" +
        "        {\r\n" +
		"\t\t\tOUT.Position = mul(IN.Position, wViewProj);\r\n" +
		"\t\t\t\r\n" +
		"\t\t\tOUT.SmPos       = mul(IN.Position, World).xyz;\r\n" +
        "            OUT.Deep        = length(OUT.SmPos - LightPos.xyz) * BIAS;\r\n" +
        "            \r\n" +
		"\t\t\tOUT.UV = IN.UV;\r\n" +
        "        }\r\n" +
        "        \r\n" +
        "        float GetShadow(float3 nDir, float Deep)\r\n" +
        "        {\r\n" +
        "        \tfloat shadowMap;\r\n" +
        "            float shadow = 0.0f;\r\n" +
        "\r\n" +
        "        \tfor( int i = 0; i < 4; i++ )\r\n" +
        "        \t{\r\n" +
        "        \t\tshadowMap = texCUBE(DeepSample, float4(nDir, 1) + poissonDisk[i] * TexScale).r;\r\n" +
        "                shadow += Deep > shadowMap;\r\n" +
        "        \t}\r\n" +
        "        \t\r\n" +
        "        \tshadow /= 4.0f;\r\n" +
        "\r\n" +
        "        \treturn 1.0f - (shadow * 0.8f);\r\n" +
        "        }\r\n" +
        "\r\n" +
        "        void fp(in vp2fp IN, out fp2a OUT)\r\n" +
        "        {\r\n" +
		"\t\t\t//float4 Col = tex2D(DiffSample, IN.UV);\r\n" +
		"\t\t\t\t\t\r\n" +
		"\t\t\tfloat3 nDir      = -normalize(LightPos.xyz - IN.SmPos);\r\n" +
		"\t\t\t//float3 nDir     = -Dir;\r\n" +
		"\t\t\t\t  \r\n" +
		"//\t\t\tfloat  Depth    = texCUBE(DeepSample, float4(nDir, 1)).r;\r\n" +
		"\t\t\t\r\n" +
		"\t\t\tfloat3 sFactor  = float3(1, 1, 1);\r\n" +
        "\r\n" +
        "            sFactor = GetShadow(nDir, IN.Deep);\r\n" +
		"\t\t\t\r\n" +
		"//\t\t\tfor(int i = 0; i < NUM_SAMPLES; i++)\r\n" +
		"//\t\t\t{\r\n" +
		"//\t\t\t\t\tfloat Depth0 = texCUBE(DeepSample, \r\n" +
		"//\r\n" +
		"//float4(nDir, 1) + TexScale * float4(2 + i, -1 - i, 1 + i, 0)).r;\r\n" +
		"//\t\t\t\t\tfloat Depth1 = texCUBE(DeepSample, \r\n" +
		"//\r\n" +
		"//float4(nDir, 1) + TexScale * float4(1 + i, 2 + i, -1 - i, 0)).r;\r\n" +
		"//\t\t\t\t\tfloat Depth2 = texCUBE(DeepSample, \r\n" +
		"//\r\n" +
		"//float4(nDir, 1) + TexScale * float4(-1 - i, 1 + i, 2 + i, 0)).r;\r\n" +
		"//\t\t\t\t\t\r\n" +
		"//\t\t\t\t\tif(IN.Deep > Depth0) \r\n" +
		"//\t\t\t\t\t{\t\r\n" +
		"//\t\t\t\t\t\tsFactor  -= SubFactor;\t\r\n" +
		"//\t\t\t\t\t\t//sFactor  *= LightColor;\r\n" +
		"//\t\t\t\t\t}\r\n" +
		"//\t\t\t\t\tif(IN.Deep > Depth1) \r\n" +
		"//\t\t\t\t\t{\t\r\n" +
		"//\t\t\t\t\t\tsFactor  -= SubFactor;\t\r\n" +
		"//\t\t\t\t\t\t//sFactor  *= LightColor;\r\n" +
		"//\t\t\t\t\t}\r\n" +
		"//\t\t\t\t\tif(IN.Deep > Depth2) \r\n" +
		"//\t\t\t\t\t{\t\r\n" +
		"//\t\t\t\t\t\tsFactor  -= SubFactor;\t\r\n" +
		"//\t\t\t\t\t\t//sFactor  *= LightColor;\r\n" +
		"//\t\t\t\t\t}\r\n" +
		"//\t\t\t}\r\n" +
		"//\t\t\t\r\n" +
		"//\t\t\tif(IN.Deep > Depth) \r\n" +
		"//\t\t\t{\r\n" +
		"//\t\t\t\tsFactor  -= SubFactor;\t\r\n" +
		"//\t\t\t\t//sFactor  *= LightColor;\r\n" +
		"//\t\t\t}\r\n" +
        "//                \r\n" +
        "            OUT.Colour = float4(sFactor, 1);\r\n" +
        "        }\r\n" +
        "\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "// Techniques.\r\n" +
        "//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
        "\r\n" +
        "        technique Shadowed\r\n" +
        "        {\r\n" +
        "                pass pass0\r\n" +
        "                {\r\n" +
        "                        vertexshader = compile vs_3_0 vp();\r\n" +
        "                        pixelshader  = compile ps_3_0 fp();\r\n" +
        "                }\r\n" +
		"        }\r\n" +
		"\t\t\r\n" +
		"\t\t\r\n" +
		"struct a2v\r\n" +
		"{\r\n" +
		"\t\tfloat3 Position: POSITION;\r\n" +
		"\t\tfloat2 UV      : TEXCOORD0;\r\n" +
		"};\r\n" +
		"\r\n" +
		"struct v2f\r\n" +
		"{\r\n" +
		"\t\tfloat4 Position: POSITION0;\r\n" +
		"\t\tfloat2 UV      : TEXCOORD0;\r\n" +
		"\t\tfloat  Depth   : TEXCOORD1;\r\n" +
		"};\r\n" +
		"\r\n" +
		"struct f2s\r\n" +
		"{\r\n" +
		"\t\tfloat4 Colour  : COLOR0;\r\n" +
		"};\r\n" +
		"\r\n" +
		"void VertexDepth(in a2v IN, out v2f OUT)\r\n" +
		"{\r\n" +
		"\t\tOUT.Position = mul(float4(IN.Position, 1), World);\r\n" +
		"\t\tOUT.Depth    = length(OUT.Position.xyz - LightPos.xyz);\r\n" +
		"\t\tOUT.Position = mul(OUT.Position, viewProj);\r\n" +
		"\t\tOUT.UV \t\t = IN.UV;\r\n" +
		"}\r\n" +
		"\r\n" +
		"void PixelDepth(in v2f IN, out f2s OUT)\r\n" +
		"{\r\n" +
		"\t\t//clip(tex2D(dSampler, IN.UV).a - 0.5);\r\n" +
		"\t\t\r\n" +
		"\t\tOUT.Colour = float4(IN.Depth, 0, 0, 1);\r\n" +
		"}\r\n" +
		"\r\n" +
		"technique Depth\r\n" +
		"{\r\n" +
		"\t\tpass Pass0\r\n" +
		"\t\t{\r\n" +
		"\t\t\t\tAlphaBlendEnable = false;\r\n" +
		"\t\t\t\tAlphaTestEnable = false;\r\n" +
		"\t\t\t\tVertexShader = compile vs_2_0 VertexDepth();\r\n" +
		"\t\t\t\tPixelShader  = compile ps_2_0 PixelDepth();\r\n" +
		"\t\t}\r\n" +
        "}";
            // The parameter names bound below must match the names declared in this string.
            Shadow.CreateFromEffectString(ShadowFx);
            // A floating-point format stores world distances above 1 without clamping them to the
            // 0..1 range of normalised formats.
            CubicDepth = ShadowGenTV.Scene.CreateCubeRenderSurface(ShadowMapSize, true, CONST_TV_RENDERSURFACEFORMAT.TV_RSF_A16B16G16R16F, "CubicDepth");
            // Puts the cube camera at the light, so every face measures depth from LightPos.
            CubicDepth.SetCubeMapProperties(true, LightPos);
            // A 90-degree field of view lets the six faces together cover every direction;
            // LightRange and 0.1 are the clip distances.
            CubicDepth.GetCamera().SetViewFrustum(90.0f, LightRange, 0.1f);
            Shadow.SetEffectParamTexture("DeepMap", CubicDepth.GetTexture());
            // Both techniques measure distance from this point, so it has to equal the cube camera
            // position set above, or the stored and compared depths disagree.
            Shadow.SetEffectParamVector3("LightPos", LightPos);
            Shadow.SetEffectParamFloat("LightRange", LightRange);
            #region Debugger Meshes
            Tester = new TVMesh[6];
            Tester[0] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Left");
            Tester[1] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Right");
            Tester[2] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Down");
            Tester[3] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Up");
            Tester[4] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Straight");
            Tester[5] = ShadowGenTV.Scene.CreateMeshBuilder("Tester-Light1_Backwards");
            // Each box is LightRange thick along one axis and 2*LightRange along the other two, at
            // alpha 0.3; with LightRange 100, box 0 is 100 x 200 x 200.
            Tester[0].CreateBox(LightRange, LightRange * 2, LightRange * 2);
            Tester[0].SetColor(ShadowGenTV.Globals.RGBA(1, 0, 0, 0.3f), true);
            Tester[0].ShowBoundingBox(true);
            Tester[0].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[0].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[0].EnableFrustumCulling(true, true);
            Tester[1].CreateBox(LightRange, LightRange * 2, LightRange * 2);
            Tester[1].SetColor(ShadowGenTV.Globals.RGBA(0, 1, 0, 0.3f), true);
            Tester[1].ShowBoundingBox(true);
            Tester[1].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[1].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[1].EnableFrustumCulling(true, true);
            Tester[2].CreateBox(LightRange * 2, LightRange, LightRange * 2);
            Tester[2].SetColor(ShadowGenTV.Globals.RGBA(0, 0, 1, 0.3f), true);
            Tester[2].ShowBoundingBox(true);
            Tester[2].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[2].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[2].EnableFrustumCulling(true, true);
            Tester[3].CreateBox(LightRange * 2, LightRange, LightRange * 2);
            Tester[3].SetColor(ShadowGenTV.Globals.RGBA(0, 1, 1, 0.3f), true);
            Tester[3].ShowBoundingBox(true);
            Tester[3].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[3].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[3].EnableFrustumCulling(true, true);
            Tester[4].CreateBox(LightRange * 2, LightRange * 2, LightRange);
            Tester[4].SetColor(ShadowGenTV.Globals.RGBA(1, 1, 0, 0.3f), true);
            Tester[4].ShowBoundingBox(true);
            Tester[4].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[4].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[4].EnableFrustumCulling(true, true);
            Tester[5].CreateBox(LightRange * 2, LightRange * 2, LightRange);
            Tester[5].SetColor(ShadowGenTV.Globals.RGBA(1, 0, 1, 0.3f), true);
            Tester[5].ShowBoundingBox(true);
            Tester[5].SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            Tester[5].SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
            Tester[5].EnableFrustumCulling(true, true);
            #endregion
            MoveTester();
        }
        /// <summary>
        /// Fills the faces 0..5 in order, drawing all N meshes into each one, which is 6*N draws.
        /// It leaves Shadow attached to every mesh and the technique set to Shadowed, which Render
        /// relies on, so call it before Render each frame.
        /// </summary>
        public void RenderCubicDepth(TV_3DVECTOR CamPos)
        {
            Shadow.SetTechnique("Depth");
            for (int j = 0; j <= 5; j++)
            {
                CubicDepth.StartCubeRender(j, false);
                for (int i = 0; i < Meshes.Count; i++)
                {
                    Meshes[i].SetShader(Shadow);
                    Meshes[i].Render();
                }
                CubicDepth.EndCubeRender(j);
            }

            // Switches back so the next Render of these meshes outputs the shadow factor instead
            // of depth.
            Shadow.SetTechnique("Shadowed");
        }
        /// <summary>
        /// Draws each mesh with the shader that RenderCubicDepth left on it, then detaches the
        /// shader so other draws of that mesh use its normal material.
        /// </summary>
        public void Render()
        {
            for (int i = 0; i < Meshes.Count; i++)
            {
                Meshes[i].Render();
                Meshes[i].SetShader(null);
            }
        }
        /// <summary>
        /// Centres one box half a range from the light along each of +x, -x, +y, -y, +z and -z, so
        /// each box spans from the light out to LightRange. For example, LightPos (0,0,0) with
        /// LightRange 100 puts box 0 at x = 50, covering x 0..100. Call it again after moving the
        /// light.
        /// </summary>
        public void MoveTester()
        {
            float tune = LightRange / 2.0f;
            Tester[0].SetPosition(LightPos.x + tune, LightPos.y, LightPos.z);
            Tester[1].SetPosition(LightPos.x - tune, LightPos.y, LightPos.z);
            Tester[2].SetPosition(LightPos.x, LightPos.y + tune, LightPos.z);
            Tester[3].SetPosition(LightPos.x, LightPos.y - tune, LightPos.z);
            Tester[4].SetPosition(LightPos.x, LightPos.y, LightPos.z + tune);
            Tester[5].SetPosition(LightPos.x, LightPos.y, LightPos.z - tune);
        }
        /// <summary>
        /// Tester is created in Create, so calling this before Create throws.
        /// </summary>
        public void DebugRender()
        {
            Tester[0].Render();
            Tester[1].Render();
            Tester[2].Render();
            Tester[3].Render();
            Tester[4].Render();
            Tester[5].Render();
        }
    }
}
