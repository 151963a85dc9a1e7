/*
 * Renders parallel-split shadow maps for one directional light on the TV3D engine, and shades the
 * listed meshes, landscapes, minimeshes and actors with them. CreatePSSM must run first. It builds
 * the camera wrapper, the shadow render surfaces and the per-split channel table, and compiles six
 * effects from HLSL strings chosen by split count. Each Update call reassigns the shadow effects.
 * Once its call counter passes updateshadow, it refits the far plane, renders each split's depth
 * from the light into its own colour channel of one shared texture, uploads the per-split matrices
 * and optionally blurs the result in two passes. Render then draws every list with its effect; the
 * shadowed effects compare each pixel's light depth with the stored depth through an exponential
 * falloff. The split distances, frustum corners and matrix arrays are shared fields, filled in the
 * order AdjustCameraPlanes, CalculateFrustumCorners, EnclosePoints, RenderDepthMap.
 */
using System;
using System.Collections.Generic;
using MTV3D65;

namespace ShadowGen
{
    //This contains ALL Split Shadows.
    class CDirShadows
    {
        #region Variables
        TVCameraFactory CamFac = new TVCameraFactory();

        //Split Variables
        int nSplitCount = 2;                                    //Number of Splits.

        //Shadow Variables
        public TVRenderSurface Depth;                           //Depth Render Target                          
        /// <summary>
        /// Receives the horizontal blur pass read from Depth; Update then reads it back as the
        /// source of the vertical pass.
        /// </summary>
        public TVRenderSurface BlurXRen;                        //Blur Render Taget 1
        /// <summary>
        /// Holds the result of the vertical pass. While blurring is on, this is the texture bound
        /// as texShadowMap on all three shadow effects and the one drawn by DebugRender.
        /// </summary>
        public TVRenderSurface BlurYRen;                        //Blur Render Traget 2

        //Shaders
        public TVShader Shadow;                                 //Shadow Mesh Shader
        /// <summary>
        /// Skinned-actor counterpart of Shadow, with the same depth and shadowed techniques.
        /// Positions come from bone blending, and its shaders compile to shader model 2.
        /// </summary>
        public TVShader ShadowActor;                            //Shadow Actor Shader
        /// <summary>
        /// Minimesh counterpart of Shadow. Each instance's world matrix is picked from a 52-entry
        /// array by the index in TEXCOORD3. Its shadow scale is 1.79 instead of 1.39, and its depth
        /// offset is a fixed 0.001.
        /// </summary>
        public TVShader ShadowMiniMesh;                         //Shadow MiniMesh Shader
        /// <summary>
        /// Used by Render for MiniMeshesNoShadow; its single technique outputs white with the base
        /// texture's alpha under alpha blending.
        /// </summary>
        public TVShader MiniMeshWhite;                          //MiniMesh Shader 2
        /// <summary>
        /// Its single technique, named depth, outputs white with the base alpha and does no shadow
        /// lookup. Render also hands it to LandsNoShadow and to every emitter of ParticlesNoShadow.
        /// </summary>
        public TVShader MeshWhite;                              //NoShadow Mesh Shader (Do this for ALL objects you don't want Shadow Receiver)
        /// <summary>
        /// Skinned version of MeshWhite for ActorsNoShadow, picking one of five vertex shaders by
        /// bones per vertex.
        /// </summary>
        public TVShader ActorWhite;                             //NoShadow Actor Shader
        /// <summary>
        /// Null until CreatePSSM runs with blurring on, or until BlurShadows is later switched on.
        /// Update touches it only while BlurShadows is true.
        /// </summary>
        BlurEffect Blur;                                        //Blur Effect for Shadows

        //Internal Shadow Variables
        CShadowCamera ShadowCam;                                //Shadow Camera.
        /// <summary>
        /// Grows through the three Add...ToSceneBoundingBox methods; AdjustCameraPlanes reads its
        /// eight Vertices to decide how far the shadowed range must reach. It is created in
        /// CreatePSSM, so those methods hit a null reference if called earlier.
        /// </summary>
        CBoundingBox pSceneBoundingBox;                         //Scene BoundingBox
        /// <summary>
        /// World up (0, 1, 0), shared by the camera basis in CalculateFrustumCorners, the light
        /// basis in EnclosePoints and both look-at matrices.
        /// </summary>
        TV_3DVECTOR vUpVector;                                  //UpVector
        /// <summary>
        /// The eight world-space corners of the current split's slice, enlarged by 1.8 about their
        /// centre. CalculateFrustumCorners writes them and EnclosePoints reads them right after, so
        /// each split overwrites the one before.
        /// </summary>
        TV_3DVECTOR[] vaFrustumCorners;                         //Frustrum Corners
        /// <summary>
        /// Maps light clip space to shadow texture coordinates: u = 0.5x + k and v = -0.5y + k,
        /// where k is one half plus half a texel. Shared by every split and rebuilt by
        /// ChangeShadowRes.
        /// </summary>
        TV_3DMATRIX mShadowMapTextureMatrix;                    //ShadowMatrix
        /// <summary>
        /// Per split, the light view-projection times mShadowMapTextureMatrix; uploaded as
        /// g_mShadowMap so the vertex shaders get each split's lookup UV in one multiply.
        /// </summary>
        TV_3DMATRIX[] maShadowMapTextureMatrices;               //ShadowMapMatrix
        /// <summary>
        /// Per split, the light view times its orthographic projection. Uploaded as
        /// g_mLightViewProj, from which the vertex shaders compute the receiver depth that is
        /// compared with the stored one.
        /// </summary>
        TV_3DMATRIX[] maLightViewProjection;                    //LightViewProjection
        /// <summary>
        /// Per split, an RGBA write mask with one true entry, so split i writes only channel i of
        /// Depth. The pixel shaders read the same channel back by indexing the sample with the
        /// split index.
        /// </summary>
        bool[][] baSplitColorChannels;                          //Split Color Channel's
        /// <summary>
        /// One entry per split, written by EnclosePoints with that split's orthographic far
        /// distance.
        /// </summary>
        float[] fLightFarPlanes;                                //LightFarPlanes
        /// <summary>
        /// Holds nSplitCount + 1 camera distances, from the near plane to the current far plane.
        /// Entries 1 to nSplitCount are each split's far bound and go to the effects as
        /// g_fSplitDistances.
        /// </summary>
        float[] faSplitDistances;                               //SplitDistances
        /// <summary>
        /// Side length in texels of Depth and of both blur surfaces; used for the half-texel offset
        /// k and for the blur texel size in Update.
        /// </summary>
        int nShadowMapSize;                                     //Shadow Map Depth
        /// <summary>
        /// Blend weight of the logarithmic against the uniform split scheme: 0 gives evenly spaced
        /// splits, 1 purely logarithmic ones.
        /// </summary>
        float fSplitLambda;                                     //Split Size
        /// <summary>
        /// Added both to the light's far distance and to how far EnclosePoints pulls the light eye
        /// back, so casters farther up the light direction still land in the map.
        /// </summary>
        float fExtraDistance;                                   //Extra Distances

        /// <summary>
        /// Overwritten by CreatePSSM's argument. Decides which surface is bound as texShadowMap and
        /// whether Update runs the blur passes.
        /// </summary>
        bool bBlurShadows = true;                               //Blur Shadow on/off
        #endregion
        #region Generic Properties
        /// <summary>
        /// Read by CalculateSplitDistances, which AdjustCameraPlanes calls only when the fitted far
        /// plane changes. A new value therefore shows up at the first refresh whose far plane
        /// differs from the last one. CreatePSSM resets it to 0.3, so set it after that call.
        /// </summary>
        public float SplitLambda
        {
            get { return fSplitLambda; }
            set { fSplitLambda = value; }
        }

        /// <summary>
        /// Reads and writes ShadowCam.MaxFarPlane, the upper clamp AdjustCameraPlanes applies to
        /// the fitted far plane, not the far plane in use. ShadowCam exists only after CreatePSSM,
        /// so this property needs that call first.
        /// </summary>
        public float FarPlane
        {
            get { return ShadowCam.MaxFarPlane; }
            set { ShadowCam.MaxFarPlane = value; }
        }

        /// <summary>
        /// The camera near plane, which becomes faSplitDistances[0] and the base of the logarithmic
        /// split term. It must be positive: at zero that term is zero times infinity, and the inner
        /// split distances become NaN. Needs CreatePSSM first, since ShadowCam is made there.
        /// </summary>
        public float NearPlane
        {
            get { return ShadowCam.NearPlane; }
            set { ShadowCam.NearPlane = value; }
        }

        /// <summary>
        /// Read by EnclosePoints at each depth refresh. CreatePSSM resets it to 0, so set it after
        /// that call. Example: with 20, the light eye sits 20 units further back and the light far
        /// distance grows by 20.
        /// </summary>
        public float ExtraDistance
        {
            get { return fExtraDistance; }
            set { fExtraDistance = value; }
        }
        #endregion

        #region GPU Properties
        /// <summary>
        /// The setter writes to all three shadow effects, so it needs CreatePSSM first. The new
        /// direction reaches the light matrices at the next depth refresh in Update.
        /// </summary>
        public TV_3DVECTOR LightDirection
        {
            get { return LightDir; }
            set {

                // Stored as a unit vector, as in CreatePSSM, since EnclosePoints builds its basis
                // from it. The shaders get the negated direction.
                LightDir = MathHelpers.Vec3Normalize(value);
                Shadow.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);
                ShadowMiniMesh.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);
                ShadowActor.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);
            }
        }

        /// <summary>
        /// Write-only. The mesh and actor effects subtract Bias from every light-space depth before
        /// comparing; for example, 0.002 moves a receiver at 0.500 to 0.498. The minimesh effects
        /// declare no Bias and keep their fixed 0.001, so only mesh, landscape and actor receivers
        /// follow this value.
        /// </summary>
        public float Bias
        {
            set
            {
                f_Bias = value;
                Shadow.SetEffectParamFloat("Bias", f_Bias);
                ShadowActor.SetEffectParamFloat("Bias", f_Bias);
                ShadowMiniMesh.SetEffectParamFloat("Bias", f_Bias);
            }
        }
        /// <summary>
        /// Unit light direction once CreatePSSM or the LightDirection setter has normalized it;
        /// EnclosePoints uses it as the light's forward axis.
        /// </summary>
        TV_3DVECTOR LightDir;
        float f_Bias;

        public TV_3DVECTOR LightColor
        {
            get { return v_LightColor; }
            set { v_LightColor = value; }
        }
        TV_3DVECTOR v_LightColor;

        public float BlurAmount
        {
            set { fBlurAmount = value; }
        }
        float fBlurAmount;

        /// <summary>
        /// Update uses this flag to decide whether to blur. Turned on after CreatePSSM ran without
        /// blur, it makes the blur (5 taps, CreatePSSM's default) and, through ChangeShadowRes, its
        /// surfaces, and the receivers then sample the blurred map.
        /// </summary>
        public bool BlurShadows
        {
            get { return bBlurShadows; }
            set
            {
                // Assigned before ChangeShadowRes runs, because that method binds BlurYRen or
                // Depth according to bBlurShadows.
                bBlurShadows = value;
                // Depth is null until CreatePSSM runs, so before that only the flag changes, and
                // CreatePSSM then overwrites it with its own argument. The Blur check keeps an
                // existing blur, and its tap count, from being replaced.
                if (value && Blur == null && Depth != null)
                {
                    Blur = new BlurEffect(5);
                    // Depth is destroyed and rebuilt here as well, so the map stays blank until
                    // the next depth refresh in Update fills it.
                    ChangeShadowRes(nShadowMapSize);
                }
            }
        }
        TV_3DVECTOR vShadowColor = new TV_3DVECTOR(1, 1, 1);
        /// <summary>
        /// The setter writes ShadowColor into all three shadow effects, so it needs CreatePSSM
        /// first.
        /// </summary>
        public TV_3DVECTOR ShadowColor
        {
            get { return vShadowColor; }
            set { vShadowColor = value;
                Shadow.SetEffectParamVector3("ShadowColor", vShadowColor);
                ShadowActor.SetEffectParamVector3("ShadowColor", vShadowColor);
                ShadowMiniMesh.SetEffectParamVector3("ShadowColor", vShadowColor);
            }
        }

        /// <summary>
        /// CreatePSSM turns these into a tap count for BlurEffect: Tap5 gives 5, Tap9 gives 9,
        /// Tap13 gives 13 and Tap17 gives 17.
        /// </summary>
        public enum GaussianBlurMode
        {
            Tap17,
            Tap13,
            Tap9,
            Tap5,
        }

        #endregion

        #region New Functions
        
        /// <summary>
        /// Sets up everything the other members use, so it must be called once before them.
        /// NumberOfSplits must be 2, 3 or 4: the channel table writes entries 0 and 1
        /// unconditionally, and effect strings exist only for those counts. The steps run in order:
        /// camera wrapper, surfaces, shared arrays and texture matrix, six effects, shadow texture
        /// binding, then the blur effect. SplitLambda and ExtraDistance are reset here, so custom
        /// values go after this call.
        /// </summary>
        public void CreatePSSM(int ShadowSize, TV_3DVECTOR vLightDir, GaussianBlurMode BlurTaps, bool bBlurShadow, int NumberOfSplits)
        {
            // Assigned first so the BlurShadows checks further down see the caller's choice rather
            // than the field default.
            bBlurShadows = bBlurShadow;
            LightDir = vLightDir;
            // Sizes every per-split array and selects the effect strings below.
            nSplitCount = NumberOfSplits;

            //Create Shadow Camera
            ShadowCam = new CShadowCamera(ShadowGenTV.TV.GetCamera());
            // Cast before dividing so the ratio stays fractional: a 1280 by 720 viewport gives
            // 1.777..., where integer division would give 1. Update refreshes this on each call.
            ShadowCam.AspectRatio = (float)ShadowGenTV.TV.GetViewport().GetWidth() / ShadowGenTV.TV.GetViewport().GetHeight();
            // The camera's current far plane becomes the ceiling, and 60 the floor, that
            // AdjustCameraPlanes clamps the fitted far plane to.
            ShadowCam.MaxFarPlane = ShadowCam.FarPlane;
            ShadowCam.MinFarPlane = 60.0f;

            //Construct Depth Surface
            Depth = ShadowGenTV.Scene.CreateRenderSurface(ShadowSize, ShadowSize, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);

            //Clear Depth with black
            Depth.SetBackgroundColor(ShadowGenTV.Globals.RGBA(0, 0, 0, 1));

            //Blur.
            if (BlurShadows)
            {
                // Same size and half-float RGBA format as Depth, so the two blur passes carry all
                // four split channels texel for texel.
                BlurXRen = ShadowGenTV.Scene.CreateRenderSurface(ShadowSize, ShadowSize, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);
                BlurYRen = ShadowGenTV.Scene.CreateRenderSurface(ShadowSize, ShadowSize, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);
                BlurXRen.SetNewCamera(ShadowGenTV.TV.GetCamera());
                BlurYRen.SetNewCamera(ShadowGenTV.TV.GetCamera());
            }

            // Default blend: 30 percent logarithmic, 70 percent uniform.
            fSplitLambda = 0.3f;
            // Kept for the half-texel offset below and for the blur texel size in Update.
            nShadowMapSize = ShadowSize;
            vUpVector = new TV_3DVECTOR(0.0f, 1.0f, 0.0f);
            // One more entry than splits, since consecutive entries are a split's near and far
            // bounds.
            faSplitDistances = new float[nSplitCount + 1];

            // The normalized direction replaces the raw one stored above and is what EnclosePoints
            // and the effects receive.
            LightDir = MathHelpers.Vec3Normalize(vLightDir);

            // Starts empty; the Add...ToSceneBoundingBox calls must come after this method, or
            // they merge into a null box.
            pSceneBoundingBox = new CBoundingBox();
            vaFrustumCorners = new TV_3DVECTOR[8];

            // The effects declare four-entry matrix arrays, but Update uploads only nSplitCount
            // entries from these.
            fLightFarPlanes = new float[nSplitCount];
            maLightViewProjection = new TV_3DMATRIX[nSplitCount];
            maShadowMapTextureMatrices = new TV_3DMATRIX[nSplitCount];
            // Reset here, which discards any value set through ExtraDistance before this call.
            fExtraDistance = 0.0f;
            //Color Channels
	        baSplitColorChannels = new bool[nSplitCount][];

            // Split 0 writes red and split 1 green; three and four splits add blue and alpha
            // below. The pixel shaders read channel fSplitIndex of the sample, so this order must
            // match the split order.
            baSplitColorChannels[0] = new bool[]{ true, false, false, false };
            baSplitColorChannels[1] = new bool[]{ false, true, false, false };


		    if( nSplitCount == 3 || nSplitCount == 4 )
			    baSplitColorChannels[2] = new bool[]{ false, false, true, false };

		    if( nSplitCount == 4 )
			    baSplitColorChannels[3] = new bool[]{ false, false, false, true };

            //End Color Channels
	
            //Because UV (0, 0) is in the upper left corner of a texture, and our texture space use UV like OpenGL ((0, 0) in the lower left corner).
            float k = 0.5f + (0.5f / nShadowMapSize) ;
	        // Row-vector layout with the offset in the last row, matching the mul(position,
	        // matrix) order of the effects. Example with a 1024 map, where k = 0.50048828125:
	        // light clip (-1, 1) maps to UV (0.00049, 0.00049), the centre of the top-left texel,
	        // and (1, -1) maps to (1.00049, 1.00049). y is negated because texture v grows
	        // downward.
	        mShadowMapTextureMatrix = new TV_3DMATRIX(	0.5f, 0.0f, 0.0f, 0.0f, 
										                0.0f, -0.5f, 0.0f, 0.0f,
										                0.0f, 0.0f, 1.0f, 0.0f, 
										                k, k, 0.0f, 1.0f	);

            // An empty render pass fills Depth with the black background set above, so the map
            // holds defined values before the first depth refresh in Update.
            Depth.StartRender();
            Depth.EndRender();

            //String Builder Depending on Split Count.
            string EffectString = "";
            // Mesh and landscape effect for the chosen split count; the three strings differ
            // mainly in the size of g_fSplitDistances. The depth technique writes clip-space z,
            // alpha-tested at 0.5 on the base texture. The shadowed technique computes
            // saturate(exp(max(-0.5, 60 × (occluder − receiver)))), then 1 − 1.39 × (1 − that).
            // Example: a receiver 0.01 behind the occluder hits the -0.5 floor, as any gap above
            // about 0.0083 does, giving exp(-0.5) ≈ 0.607 and a final 0.453. An occluder at or
            // beyond the receiver gives 1.
            if(nSplitCount == 2)
                EffectString = 
("\r\n" +
@"float4 materialDiffuse : DIFFUSE;
float4 Ambient : AMBIENT;
float3 materialSpecular : SPECULAR;
float materialPower : SPECULARPOWER;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;
float4x4 g_mWorld : WORLD;
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float2 g_fSplitDistances;

float Bias = 0.001f;
									  
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]
float over_darkening_factor = 60;
float SHADOW_MAP_SIZE = 1024;

float3 LightPos[6]; //our light position in object space
float3 LightColors[6]; //our light Colors
float LightRanges[6]; //Light Range
int LightNum = 0;

float3 ShadowColor = float3(1, 1, 1);

float pStrength = 1;

float2 TexUV = 1;

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 vObjectSpacePosition : POSITION;
	float2 vTextureUV : TEXCOORD0;
	float3 vNormal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float4 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
	
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4 vWorldSpacePosition = mul(IN.vObjectSpacePosition, g_mWorld);
	
	//vWorldSpacePosition = Wind(vWorldSpacePosition);
	
	OUT.vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV * TexUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;
	OUT.vDepthAndTextureUV.w = 1;

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(vWorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(vWorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(vWorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(vWorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(vWorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float2 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	//float4 Color = tex2D(BaseSampler, IN.vDepthAndTextureUV.xy); 
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass p0
	{
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4 vWorldSpacePosition = mul(vObjectSpacePosition, g_mWorld);
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		//Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}
");
            

            else if (nSplitCount == 3)
                EffectString =
("\r\n" +
@"float4 materialDiffuse : DIFFUSE;
float4 Ambient : AMBIENT;
float3 materialSpecular : SPECULAR;
float materialPower : SPECULARPOWER;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;
float4x4 g_mWorld : WORLD;
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float3 g_fSplitDistances;

float Bias = 0.001f;
									  
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]
float over_darkening_factor = 60;
float SHADOW_MAP_SIZE = 1024;

float3 LightPos[6]; //our light position in object space
float3 LightColors[6]; //our light Colors
float LightRanges[6]; //Light Range
int LightNum = 0;

float3 ShadowColor = float3(1, 1, 1);

float pStrength = 0.01f;

float2 TexUV = 1;

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 vObjectSpacePosition : POSITION;
	float2 vTextureUV : TEXCOORD0;
	float3 vNormal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float4 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
	
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4 vWorldSpacePosition = mul(IN.vObjectSpacePosition, g_mWorld);
	
	//vWorldSpacePosition = Wind(vWorldSpacePosition);
	
	OUT.vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV * TexUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;
	OUT.vDepthAndTextureUV.w = 1;

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(vWorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(vWorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(vWorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(vWorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(vWorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float3 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	//float4 Color = tex2D(BaseSampler, IN.vDepthAndTextureUV.xy); 
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass p0
	{
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4 vWorldSpacePosition = mul(vObjectSpacePosition, g_mWorld);
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		//Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}
");

            else if (nSplitCount == 4)
                EffectString =
("\r\n" +
@"float4 materialDiffuse : DIFFUSE;
float4 Ambient : AMBIENT;
float3 materialSpecular : SPECULAR;
float materialPower : SPECULARPOWER;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;
float4x4 g_mWorld : WORLD;
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float4 g_fSplitDistances;
					
float Bias = 0.001f;
				  
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]
float over_darkening_factor = 60;
float SHADOW_MAP_SIZE = 1024;

float3 LightPos[6]; //our light position in object space
float3 LightColors[6]; //our light Colors
float LightRanges[6]; //Light Range
int LightNum = 0;

float3 ShadowColor = float3(1, 1, 1);

float pStrength = 0.01f;

float2 TexUV = 1;

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 vObjectSpacePosition : POSITION;
	float2 vTextureUV : TEXCOORD0;
	float3 vNormal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
	
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4 vWorldSpacePosition = mul(IN.vObjectSpacePosition, g_mWorld);
	
	//vWorldSpacePosition = Wind(vWorldSpacePosition);
	
	OUT.vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(vWorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(vWorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(vWorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(vWorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(vWorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float4 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	//float4 Color = tex2D(BaseSampler, IN.vDepthAndTextureUV.xy); 
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass p0
	{
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4 vWorldSpacePosition = mul(vObjectSpacePosition, g_mWorld);
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}
");
            
            Shadow = ShadowGenTV.Scene.CreateShader("Shadows Mesh");
            // The split choice inside the effect counts the far bounds a pixel's depth exceeds.
            // Example with two splits and bounds (38.35, 100): a depth of 20 gives the test vector
            // (0, 0) and split 0, while a depth of 50 gives (1, 0) and split 1.
            Shadow.CreateFromEffectString(EffectString);
            Shadow.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);

            string EffectString2 = "";
            // Actor version of the same two techniques. Skinning blends up to four bones and gives
            // the last bone whatever weight the others leave: with three bones weighted 0.5 and
            // 0.3, the third gets 0.2. Five vertex shaders are compiled, one for each
            // bones-per-vertex count from 0 to 4, and iNumBonePerVertex picks one; with 0, the
            // plain world matrix is used.
            if (nSplitCount == 2)
                EffectString2 =
("///////////////////////////////////////////////////\r\n" +
@"// Example file for custom actor shaders using GPU
///////////////////////////////////////////////////

//
// Reminder : Custom Shaders are possible via CPU actor mode
//	      but they are quite slow because it must transform every vertex of the actor on CPU
//
// Here we will use a faster technique made possible recently for TVActor
//
//

// The important thing is the vertex structure used by TV. 


// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_INPUT_NONBUMP
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};


// another important thing is how are stored the matrices.

// Warning : there are two possible versions of the skinning in the TVActor
//		 - a vertex shader 1.1 version, allowing max 16 bones in a draw call.
//		 - a vertex shader 2.0 version, allowing max 52 bones in a draw call.
//	   These are constant values, you can't change them.

// the easiest way is to work only with VS2.0 vertex shader mode and always allocate 52 bone matrices.

// a matrix here is only using 3 rows (float4x3) so we will use an array of float4x3, it MUST have the semantic BONES
float4x3 boneMatrices[52] : BONES;

// here is the number of bones used per vertex 
int iNumBonePerVertex : BONESPERVERTEX;  


// a simple world matrix is used when there is no bone influence (it must have the semantic WORLD);
float4x4 worldMat : WORLD;

// usual viewprojection to complete the transformation
float4x4 ViewProj : VIEWPROJECTION;

float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float2 g_fSplitDistances;

float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]

float Bias = 0.001f;

float3 ShadowColor = float3(1, 1, 1);

// here is the standard skinning function of TV to skin the position and normal
// there must be 5 versions : one for each case (0 bone blending, 1 bone blending, 2 bones blending, .. ,4 bones blending)
void TransPositionNormal( uniform int iNumBones, float4 modelPos, float3 modelNorm, 
                   float4 boneWeights, float4 fBoneIndices, out float3 pos, out float3 norm)
{

	if(iNumBones == 0)
	{
  	    pos = mul(modelPos, worldMat);
		norm = mul(modelNorm, (float3x3)worldMat);
	}
	else
	{
        	int4 ibone = D3DCOLORtoUBYTE4(fBoneIndices);
	        int   IndexArray[4]        = (int[4])ibone;

		pos = 0;
		norm = 0;
		float lastweight = 0.0f;
		for(int i = 0; i < iNumBones - 1; i++)
		{
	           float4x3 mat = boneMatrices[IndexArray[i]]; 
		   lastweight = lastweight + boneWeights[i];
		   pos += mul(modelPos, mat) *  boneWeights[i];
		   norm += mul(modelNorm, (float3x3)mat ) *  boneWeights[i];
		}		
		
		lastweight = 1 - lastweight;
   		float4x3 mat = boneMatrices[IndexArray[iNumBones-1]]; 
        	pos += mul(modelPos, mat) * lastweight;
		norm += mul(modelNorm, (float3x3)mat ) *  lastweight;
	}
	return;

}  

// simple sample that does nothing fancy.
struct VS_OUTPUT
{
	float4 position : POSITION; 
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUTPUT ActorShader(uniform int iNumBones, VS_INPUT_NONBUMP inp)
{
	VS_OUTPUT OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	float4 WorldSpacePosition = float4(pos, 1.0f);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(WorldSpacePosition, ViewProj);
   
	OUT.vDepthAndTextureUV.xy = inp.tex1;
	OUT.vDepthAndTextureUV.z = OUT.position.z;
	
	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}


///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

///////////////////////////////////////////////////////////////////////////////
/// Functions
///////////////////////////////////////////////////////////////////////////////

half GetSplitByDepth(float fDepth)
{
	float2 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

///////////////////////////////////////////////////////////////////////////////
/// Pixel Shader
///////////////////////////////////////////////////////////////////////////////

// simple pixel shader that just output the pixel
float4 ActorPixelShader(VS_OUTPUT IN) : COLOR0
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

VertexShader VSArray[5] = { compile vs_2_0 ActorShader(0),
			    compile vs_2_0 ActorShader(1),
			    compile vs_2_0 ActorShader(2),
   			    compile vs_2_0 ActorShader(3),
	 		    compile vs_2_0 ActorShader(4)
			  };

technique shadowed
{
    pass pass0
    {
       VertexShader = ( VSArray[iNumBonePerVertex] );
       PixelShader = compile ps_2_0 ActorPixelShader();
    }
}

/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////Depth Shader:
/////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////

// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_IN_DEPTH
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};

// simple sample that does nothing fancy.
struct VS_OUT_DEPTH
{
	float4 position : POSITION; 
	float2 UV : TEXCOORD0;
	float Depth : TEXCOORD1;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUT_DEPTH ActorDShader(uniform int iNumBones, VS_IN_DEPTH inp)
{
	VS_OUT_DEPTH OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(float4(pos, 1.0f), ViewProj);
	//Output Depth
	OUT.Depth = OUT.position.z;
	
	OUT.UV = inp.tex1;
	return OUT;
}

// simple pixel shader that just output the pixel
float4 ActorDepthPixelShader(VS_OUT_DEPTH IN) : COLOR0
{
	clip(tex2D(BaseSampler, IN.UV).a - 0.5f);
	return IN.Depth;
}

VertexShader VSDArray[5] = { compile vs_2_0 ActorDShader(0),
			    compile vs_2_0 ActorDShader(1),
			    compile vs_2_0 ActorDShader(2),
   			    compile vs_2_0 ActorDShader(3),
	 		    compile vs_2_0 ActorDShader(4)
			  };

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = ( VSDArray[iNumBonePerVertex] );
		PixelShader = compile ps_2_0 ActorDepthPixelShader();
	}
}");
            else if (nSplitCount == 3)
                EffectString2 =
("///////////////////////////////////////////////////\r\n" +
@"// Example file for custom actor shaders using GPU
///////////////////////////////////////////////////

//
// Reminder : Custom Shaders are possible via CPU actor mode
//	      but they are quite slow because it must transform every vertex of the actor on CPU
//
// Here we will use a faster technique made possible recently for TVActor
//
//

// The important thing is the vertex structure used by TV. 


// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_INPUT_NONBUMP
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};


// another important thing is how are stored the matrices.

// Warning : there are two possible versions of the skinning in the TVActor
//		 - a vertex shader 1.1 version, allowing max 16 bones in a draw call.
//		 - a vertex shader 2.0 version, allowing max 52 bones in a draw call.
//	   These are constant values, you can't change them.

// the easiest way is to work only with VS2.0 vertex shader mode and always allocate 52 bone matrices.

// a matrix here is only using 3 rows (float4x3) so we will use an array of float4x3, it MUST have the semantic BONES
float4x3 boneMatrices[52] : BONES;

// here is the number of bones used per vertex 
int iNumBonePerVertex : BONESPERVERTEX;  


// a simple world matrix is used when there is no bone influence (it must have the semantic WORLD);
float4x4 worldMat : WORLD;

// usual viewprojection to complete the transformation
float4x4 ViewProj : VIEWPROJECTION;

float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float3 g_fSplitDistances;

float Bias = 0.001f;

float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]

float3 ShadowColor = float3(1, 1, 1);

// here is the standard skinning function of TV to skin the position and normal
// there must be 5 versions : one for each case (0 bone blending, 1 bone blending, 2 bones blending, .. ,4 bones blending)
void TransPositionNormal( uniform int iNumBones, float4 modelPos, float3 modelNorm, 
                   float4 boneWeights, float4 fBoneIndices, out float3 pos, out float3 norm)
{

	if(iNumBones == 0)
	{
  	    pos = mul(modelPos, worldMat);
		norm = mul(modelNorm, (float3x3)worldMat);
	}
	else
	{
        	int4 ibone = D3DCOLORtoUBYTE4(fBoneIndices);
	        int   IndexArray[4]        = (int[4])ibone;

		pos = 0;
		norm = 0;
		float lastweight = 0.0f;
		for(int i = 0; i < iNumBones - 1; i++)
		{
	           float4x3 mat = boneMatrices[IndexArray[i]]; 
		   lastweight = lastweight + boneWeights[i];
		   pos += mul(modelPos, mat) *  boneWeights[i];
		   norm += mul(modelNorm, (float3x3)mat ) *  boneWeights[i];
		}		
		
		lastweight = 1 - lastweight;
   		float4x3 mat = boneMatrices[IndexArray[iNumBones-1]]; 
        	pos += mul(modelPos, mat) * lastweight;
		norm += mul(modelNorm, (float3x3)mat ) *  lastweight;
	}
	return;

}  

// simple sample that does nothing fancy.
struct VS_OUTPUT
{
	float4 position : POSITION; 
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUTPUT ActorShader(uniform int iNumBones, VS_INPUT_NONBUMP inp)
{
	VS_OUTPUT OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	float4 WorldSpacePosition = float4(pos, 1.0f);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(WorldSpacePosition, ViewProj);
   
	OUT.vDepthAndTextureUV.xy = inp.tex1;
	OUT.vDepthAndTextureUV.z = OUT.position.z;
	
	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}


///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

///////////////////////////////////////////////////////////////////////////////
/// Functions
///////////////////////////////////////////////////////////////////////////////

half GetSplitByDepth(float fDepth)
{
	float3 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

///////////////////////////////////////////////////////////////////////////////
/// Pixel Shader
///////////////////////////////////////////////////////////////////////////////

// simple pixel shader that just output the pixel
float4 ActorPixelShader(VS_OUTPUT IN) : COLOR0
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

VertexShader VSArray[5] = { compile vs_2_0 ActorShader(0),
			    compile vs_2_0 ActorShader(1),
			    compile vs_2_0 ActorShader(2),
   			    compile vs_2_0 ActorShader(3),
	 		    compile vs_2_0 ActorShader(4)
			  };

technique shadowed
{
    pass pass0
    {
       VertexShader = ( VSArray[iNumBonePerVertex] );
       PixelShader = compile ps_2_0 ActorPixelShader();
    }
}

/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////Depth Shader:
/////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////

// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_IN_DEPTH
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};

// simple sample that does nothing fancy.
struct VS_OUT_DEPTH
{
	float4 position : POSITION; 
	float2 UV : TEXCOORD0;
	float Depth : TEXCOORD1;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUT_DEPTH ActorDShader(uniform int iNumBones, VS_IN_DEPTH inp)
{
	VS_OUT_DEPTH OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(float4(pos, 1.0f), ViewProj);
	//Output Depth
	OUT.Depth = OUT.position.z;
	
	OUT.UV = inp.tex1;
	return OUT;
}

// simple pixel shader that just output the pixel
float4 ActorDepthPixelShader(VS_OUT_DEPTH IN) : COLOR0
{
	clip(tex2D(BaseSampler, IN.UV).a - 0.5f);
	return IN.Depth;
}

VertexShader VSDArray[5] = { compile vs_2_0 ActorDShader(0),
			    compile vs_2_0 ActorDShader(1),
			    compile vs_2_0 ActorDShader(2),
   			    compile vs_2_0 ActorDShader(3),
	 		    compile vs_2_0 ActorDShader(4)
			  };

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = ( VSDArray[iNumBonePerVertex] );
		PixelShader = compile ps_2_0 ActorDepthPixelShader();
	}
}");
            else if (nSplitCount == 4)
                EffectString2 =
("///////////////////////////////////////////////////\r\n" +
@"// Example file for custom actor shaders using GPU
///////////////////////////////////////////////////

//
// Reminder : Custom Shaders are possible via CPU actor mode
//	      but they are quite slow because it must transform every vertex of the actor on CPU
//
// Here we will use a faster technique made possible recently for TVActor
//
//

// The important thing is the vertex structure used by TV. 


// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_INPUT_NONBUMP
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};


// another important thing is how are stored the matrices.

// Warning : there are two possible versions of the skinning in the TVActor
//		 - a vertex shader 1.1 version, allowing max 16 bones in a draw call.
//		 - a vertex shader 2.0 version, allowing max 52 bones in a draw call.
//	   These are constant values, you can't change them.

// the easiest way is to work only with VS2.0 vertex shader mode and always allocate 52 bone matrices.

// a matrix here is only using 3 rows (float4x3) so we will use an array of float4x3, it MUST have the semantic BONES
float4x3 boneMatrices[52] : BONES;

// here is the number of bones used per vertex 
int iNumBonePerVertex : BONESPERVERTEX;  


// a simple world matrix is used when there is no bone influence (it must have the semantic WORLD);
float4x4 worldMat : WORLD;

// usual viewprojection to complete the transformation
float4x4 ViewProj : VIEWPROJECTION;

float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float4 g_fSplitDistances;

float Bias = 0.001f;

float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.39f; // Range [1, 10]

float3 ShadowColor = float3(1, 1, 1);

// here is the standard skinning function of TV to skin the position and normal
// there must be 5 versions : one for each case (0 bone blending, 1 bone blending, 2 bones blending, .. ,4 bones blending)
void TransPositionNormal( uniform int iNumBones, float4 modelPos, float3 modelNorm, 
                   float4 boneWeights, float4 fBoneIndices, out float3 pos, out float3 norm)
{

	if(iNumBones == 0)
	{
  	    pos = mul(modelPos, worldMat);
		norm = mul(modelNorm, (float3x3)worldMat);
	}
	else
	{
        	int4 ibone = D3DCOLORtoUBYTE4(fBoneIndices);
	        int   IndexArray[4]        = (int[4])ibone;

		pos = 0;
		norm = 0;
		float lastweight = 0.0f;
		for(int i = 0; i < iNumBones - 1; i++)
		{
	           float4x3 mat = boneMatrices[IndexArray[i]]; 
		   lastweight = lastweight + boneWeights[i];
		   pos += mul(modelPos, mat) *  boneWeights[i];
		   norm += mul(modelNorm, (float3x3)mat ) *  boneWeights[i];
		}		
		
		lastweight = 1 - lastweight;
   		float4x3 mat = boneMatrices[IndexArray[iNumBones-1]]; 
        	pos += mul(modelPos, mat) * lastweight;
		norm += mul(modelNorm, (float3x3)mat ) *  lastweight;
	}
	return;

}  

// simple sample that does nothing fancy.
struct VS_OUTPUT
{
	float4 position : POSITION; 
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUTPUT ActorShader(uniform int iNumBones, VS_INPUT_NONBUMP inp)
{
	VS_OUTPUT OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	float4 WorldSpacePosition = float4(pos, 1.0f);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(WorldSpacePosition, ViewProj);
   
	OUT.vDepthAndTextureUV.xy = inp.tex1;
	OUT.vDepthAndTextureUV.z = OUT.position.z;
	
	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldSpacePosition, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldSpacePosition, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldSpacePosition, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldSpacePosition, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldSpacePosition, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - Bias;
	}
	return OUT;
}


///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x0000000;
};

///////////////////////////////////////////////////////////////////////////////
/// Functions
///////////////////////////////////////////////////////////////////////////////

half GetSplitByDepth(float fDepth)
{
	float4 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float3 GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
    
	shadow = 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
    //if (shadow < 0.8f) shadow = max(ShadowColor, shadow.rrr);
	
    return shadow;
}

///////////////////////////////////////////////////////////////////////////////
/// Pixel Shader
///////////////////////////////////////////////////////////////////////////////

// simple pixel shader that just output the pixel
float4 ActorPixelShader(VS_OUTPUT IN) : COLOR0
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float3 shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);
	
	return float4(shadow, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

VertexShader VSArray[5] = { compile vs_2_0 ActorShader(0),
			    compile vs_2_0 ActorShader(1),
			    compile vs_2_0 ActorShader(2),
   			    compile vs_2_0 ActorShader(3),
	 		    compile vs_2_0 ActorShader(4)
			  };

technique shadowed
{
    pass pass0
    {
       VertexShader = ( VSArray[iNumBonePerVertex] );
       PixelShader = compile ps_2_0 ActorPixelShader();
    }
}

/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////Depth Shader:
/////
/////////////////////////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////////////////////////

// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_IN_DEPTH
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};

// simple sample that does nothing fancy.
struct VS_OUT_DEPTH
{
	float4 position : POSITION; 
	float2 UV : TEXCOORD0;
	float Depth : TEXCOORD1;
};

///////////////////////////////////////////////////////////////////////////////
/// Vertex Shader
///////////////////////////////////////////////////////////////////////////////

VS_OUT_DEPTH ActorDShader(uniform int iNumBones, VS_IN_DEPTH inp)
{
	VS_OUT_DEPTH OUT;
	float3 pos, norm;

	// use our skinning method 
	TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);

	// then let's transform the position into clip space using view proj matrix
	OUT.position = mul(float4(pos, 1.0f), ViewProj);
	//Output Depth
	OUT.Depth = OUT.position.z;
	
	OUT.UV = inp.tex1;
	return OUT;
}

// simple pixel shader that just output the pixel
float4 ActorDepthPixelShader(VS_OUT_DEPTH IN) : COLOR0
{
	clip(tex2D(BaseSampler, IN.UV).a - 0.5f);
	return IN.Depth;
}

VertexShader VSDArray[5] = { compile vs_2_0 ActorDShader(0),
			    compile vs_2_0 ActorDShader(1),
			    compile vs_2_0 ActorDShader(2),
   			    compile vs_2_0 ActorDShader(3),
	 		    compile vs_2_0 ActorDShader(4)
			  };

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = ( VSDArray[iNumBonePerVertex] );
		PixelShader = compile ps_2_0 ActorDepthPixelShader();
	}
}");
            
            // Created and compiled the same way as Shadow, and given the same negated light
            // direction.
            ShadowActor = ShadowGenTV.Scene.CreateShader("Shadows Actor");
            ShadowActor.CreateFromEffectString(EffectString2);
            ShadowActor.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);

            string EffectString3 = "";
            // Minimesh version. The vertex shaders take each instance's world matrix from
            // World[52] by the index in TEXCOORD3.x, the shadowed pass enables alpha blending, the
            // shadow sampler minifies anisotropically and the scale is 1.79. Example: the same
            // 0.01 depth gap that gives 0.453 on meshes gives 1 − 1.79 × 0.393 ≈ 0.296 here.
            if (nSplitCount == 2)
                EffectString3 =
            @"float4x3 World[52] : MINIMESH_WORLD;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;

//Shadow Var's
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float2 g_fSplitDistances;

//Configureable Var's
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.79f; // Range [1, 10]

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Anisotropic;
	MagFilter = Linear;
	MipFilter = Anisotropic;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 Position : POSITION;
	float3 vNormal : NORMAL;
	float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
	float2 vTextureUV : TEXCOORD0;
	float2 Index : TEXCOORD3; //This is ALWAYS on 3.
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4x3 WorldMatrix = World[IN.Index.x];
	float4 WorldPos = float4(mul(IN.Position, WorldMatrix), 1);
	OUT.vScreenSpacePosition = mul(WorldPos, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;	

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldPos, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldPos, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldPos, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldPos, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldPos, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - 0.001f;
	}
	
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float2 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
	
	return 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);

	return float4(shadow.xxx, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass pass0
	{
		AlphablendEnable = true;
		
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////
//Depth Shader
///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	float2 Index : TEXCOORD3, 
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4x3 WorldMatrix = World[Index.x];
	float4 vWorldSpacePosition = float4(mul(vObjectSpacePosition, WorldMatrix), 1);;
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}";
            else if (nSplitCount == 3)
                EffectString3 =
            @"float4x3 World[52] : MINIMESH_WORLD;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;

//Shadow Var's
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float3 g_fSplitDistances;

//Configureable Var's
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.79f; // Range [1, 10]

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Anisotropic;
	MagFilter = Linear;
	MipFilter = Anisotropic;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 Position : POSITION;
	float3 vNormal : NORMAL;
	float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
	float2 vTextureUV : TEXCOORD0;
	float2 Index : TEXCOORD3; //This is ALWAYS on 3.
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4x3 WorldMatrix = World[IN.Index.x];
	float4 WorldPos = float4(mul(IN.Position, WorldMatrix), 1);
	OUT.vScreenSpacePosition = mul(WorldPos, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;	

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldPos, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldPos, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldPos, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldPos, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldPos, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - 0.001f;
	}
	
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float3 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
	
	return 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);

	return float4(shadow.xxx, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass pass0
	{
		AlphablendEnable = true;
		
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////
//Depth Shader
///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	float2 Index : TEXCOORD3, 
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4x3 WorldMatrix = World[Index.x];
	float4 vWorldSpacePosition = float4(mul(vObjectSpacePosition, WorldMatrix), 1);;
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}";
            else if (nSplitCount == 4)
                EffectString3 =
            @"float4x3 World[52] : MINIMESH_WORLD;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;

//Shadow Var's
float g_fCurrentSplit;
float3 g_vLightDirection;
float4x4 g_mShadowMap[4];
float4x4 g_mLightViewProj[4];
float4 g_fSplitDistances;

//Configureable Var's
float ESM_K = 60.0f; // Range [0, 80]
float ESM_MIN = -0.5f; // Range [0, -oo]
float ESM_DIFFUSE_SCALE = 1.79f; // Range [1, 10]

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture texShadowMap;
sampler2D sampShadowMap  =
sampler_state
{
	Texture = (texShadowMap);
	MinFilter = Anisotropic;
	MagFilter = Linear;
	MipFilter = Anisotropic;
	AddressU = Border;
	AddressV = Border;
	AddressW = Border;
	BorderColor = 0x000000;
};

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

texture NormalTex : TEXTURE1;
sampler2D NormalSampler = sampler_state
{
    Texture = <NormalTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 Position : POSITION;
	float3 vNormal : NORMAL;
	float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
	float2 vTextureUV : TEXCOORD0;
	float2 Index : TEXCOORD3; //This is ALWAYS on 3.
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float3 vNormal : TEXCOORD0;
	float3 vDepthAndTextureUV : TEXCOORD1;
	float4 fLightDepth : TEXCOORD2;
	float4 vProjectedLightPosition[2] : TEXCOORD3;
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4x3 WorldMatrix = World[IN.Index.x];
	float4 WorldPos = float4(mul(IN.Position, WorldMatrix), 1);
	OUT.vScreenSpacePosition = mul(WorldPos, g_mCameraViewProj);
	OUT.vNormal = IN.vNormal;
	OUT.vDepthAndTextureUV.xy = IN.vTextureUV;
	OUT.vDepthAndTextureUV.z = OUT.vScreenSpacePosition.z;	

	float4 mLightSpace;
	
	OUT.vProjectedLightPosition[0].xy = mul(WorldPos, g_mShadowMap[0]).xy;
	OUT.vProjectedLightPosition[0].zw = mul(WorldPos, g_mShadowMap[1]).xy;
	OUT.vProjectedLightPosition[1].xy = mul(WorldPos, g_mShadowMap[2]).xy;
	OUT.vProjectedLightPosition[1].zw = mul(WorldPos, g_mShadowMap[3]).xy;
	
	for(int n = 0; n < 4; n++ )
	{
		mLightSpace =  mul(WorldPos, g_mLightViewProj[n]);
		OUT.fLightDepth[n] = mLightSpace.z / mLightSpace.w - 0.001f;
	}
	
	return OUT;
}

half GetSplitByDepth(float fDepth)
{
	float4 fTest = fDepth > g_fSplitDistances;
	return dot(fTest, fTest);
}

float GetShadow(half fSplitIndex, float2 splitUV[4], float4 lightDepths)
{
	float shadow = 0.0f;
    float receiver = lightDepths[fSplitIndex];
	float occluder = tex2D(sampShadowMap, splitUV[fSplitIndex].xy)[fSplitIndex];
	shadow = saturate(exp(max(ESM_MIN, ESM_K * (occluder - receiver))));
	
	return 1.0f - (ESM_DIFFUSE_SCALE * (1.0f - shadow));
}

float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
    half fSplitIndex = GetSplitByDepth(IN.vDepthAndTextureUV.z);

	float2 SplitUV[4];
	SplitUV[0] = IN.vProjectedLightPosition[0].xy;
	SplitUV[1] = IN.vProjectedLightPosition[0].zw;
	SplitUV[2] = IN.vProjectedLightPosition[1].xy;
	SplitUV[3] = IN.vProjectedLightPosition[1].zw;
	
	float shadow = GetShadow(fSplitIndex, SplitUV, IN.fLightDepth);

	return float4(shadow.xxx, tex2D(BaseSampler, IN.vDepthAndTextureUV.xy).a);
}

technique shadowed
{
	pass pass0
	{
		AlphablendEnable = true;
		
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}

///////////////////////////////////////////////////////////////////////////////
//Depth Shader
///////////////////////////////////////////////////////////////////////////////

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	float2 Index : TEXCOORD3, 
	out float4 vScreenSpacePosition : POSITION,
	out float fDepth : TEXCOORD1, 
	out float2 UV : TEXCOORD0)
{
	float4x3 WorldMatrix = World[Index.x];
	float4 vWorldSpacePosition = float4(mul(vObjectSpacePosition, WorldMatrix), 1);;
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);
	fDepth = vScreenSpacePosition.z;
	UV = INUV;
}

float4 PS_DepthMap(float fDepth : TEXCOORD1, float2 UV : TEXCOORD0): COLOR
{
	clip(tex2D(BaseSampler, UV).a - 0.5f);
	return fDepth;
}

technique depth
{
	pass p0
	{
		AlphablendEnable = false;
		AlphaTestEnable = false;
		Cullmode = CCW;
		VertexShader = compile vs_3_0 VS_DepthMap();
		PixelShader = compile ps_3_0 PS_DepthMap();
	}
}";

            ShadowMiniMesh = ShadowGenTV.Scene.CreateShader("Shadows MiniMesh");
            ShadowMiniMesh.CreateFromEffectString(EffectString3);
            ShadowMiniMesh.SetEffectParamVector3("g_vLightDirection", -1 * LightDir);

            // Effect for MeshWhite. Its single technique, named depth, transforms with the world
            // and view-projection matrices and outputs white with the base texture's alpha, with
            // no alpha test and no shadow parameters.
            string EffectString4 = 
( @"
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;
float4x4 g_mWorld : WORLD;

///////////////////////////////////////////////////////////////////////////////

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

void VS_DepthMap(
	float4 vObjectSpacePosition : POSITION,
	float2 INUV : TEXCOORD0,
	out float4 vScreenSpacePosition : POSITION,
    out float2 UV : TEXCOORD0)
{
	float4 vWorldSpacePosition = mul(vObjectSpacePosition, g_mWorld);
	
	vScreenSpacePosition = mul(vWorldSpacePosition, g_mCameraViewProj);

    UV = INUV;
}

float4 PS_DepthMap(float2 UV : TEXCOORD0): COLOR
{
	return float4(1, 1, 1, tex2D(BaseSampler, UV).a);
}

technique depth
{
	pass p0
	{
		VertexShader = compile vs_2_0 VS_DepthMap();
		PixelShader = compile ps_2_0 PS_DepthMap();
	}
}
");

            MeshWhite = ShadowGenTV.Scene.CreateShader("No Shadows Mesh");
            MeshWhite.CreateFromEffectString(EffectString4);

            // Effect for ActorWhite: the same skinning and five-way vertex shader choice as the
            // actor shadow effect, outputting white with the base alpha from a technique named
            // ActorsWhite.
            string EffectString5 =
("///////////////////////////////////////////////////\r\n" +
@"// Example file for custom actor shaders using GPU
///////////////////////////////////////////////////

//
// Reminder : Custom Shaders are possible via CPU actor mode
//	      but they are quite slow because it must transform every vertex of the actor on CPU
//
// Here we will use a faster technique made possible recently for TVActor
//
//

// The important thing is the vertex structure used by TV. 


// here is the non bumpmapped version, so there is no Tangent nor Binormal vector :
struct VS_INPUT_NONBUMP
{
	float3 position : POSITION ;    // vertex position in the default pose
   	float3 normal : NORMAL;	   // vertex normal in the default pose
   	float4 blendindices : BLENDINDICES;  // indices of the 4 bone indices used in the bone matrix array
   	float4 blendweights : BLENDWEIGHT;	// weights of each bone.
   	float2 tex1 : TEXCOORD0;		// standard texture coordinates.
};


// another important thing is how are stored the matrices.

// Warning : there are two possible versions of the skinning in the TVActor
//		 - a vertex shader 1.1 version, allowing max 16 bones in a draw call.
//		 - a vertex shader 2.0 version, allowing max 52 bones in a draw call.
//	   These are constant values, you can't change them.

// the easiest way is to work only with VS2.0 vertex shader mode and always allocate 52 bone matrices.

// a matrix here is only using 3 rows (float4x3) so we will use an array of float4x3, it MUST have the semantic BONES
float4x3 boneMatrices[52] : BONES;

// here is the number of bones used per vertex 
int iNumBonePerVertex : BONESPERVERTEX;  


// a simple world matrix is used when there is no bone influence (it must have the semantic WORLD);
float4x4 worldMat : WORLD;

// usual viewprojection to complete the transformation
float4x4 ViewProj : VIEWPROJECTION;

// here is the standard skinning function of TV to skin the position and normal
// there must be 5 versions : one for each case (0 bone blending, 1 bone blending, 2 bones blending, .. ,4 bones blending)
void TransPositionNormal( uniform int iNumBones, float4 modelPos, float3 modelNorm, 
                   float4 boneWeights, float4 fBoneIndices, out float3 pos, out float3 norm)
{

	if(iNumBones == 0)
	{
  	        pos = mul(modelPos, worldMat);
		norm = mul(modelNorm, (float3x3)worldMat);
	}
	else
	{
        	int4 ibone = D3DCOLORtoUBYTE4(fBoneIndices);
	        int   IndexArray[4]        = (int[4])ibone;

		pos = 0;
		norm = 0;
		float lastweight = 0.0f;
		for(int i = 0; i < iNumBones - 1; i++)
		{
	           float4x3 mat = boneMatrices[IndexArray[i]]; 
		   lastweight = lastweight + boneWeights[i];
		   pos += mul(modelPos, mat) *  boneWeights[i];
		   norm += mul(modelNorm, (float3x3)mat ) *  boneWeights[i];
		}		
		
		lastweight = 1 - lastweight;
   		float4x3 mat = boneMatrices[IndexArray[iNumBones-1]]; 
        	pos += mul(modelPos, mat) * lastweight;
		norm += mul(modelNorm, (float3x3)mat ) *  lastweight;
	}
	return;

}  

// simple sample that does nothing fancy.
struct VS_OUTPUT
{
   float4 position : POSITION;
   float2 tex : TEXCOORD0;   
};

VS_OUTPUT ActorShader(uniform int iNumBones, VS_INPUT_NONBUMP inp)
{
   VS_OUTPUT OUT;
   float3 pos, norm;
   
   // use our skinning method 
   TransPositionNormal( iNumBones, float4(inp.position, 1.0f), inp.normal, inp.blendweights, inp.blendindices, pos, norm);
   
   // then let's transform the position into clip space using view proj matrix
   OUT.position = mul(float4(pos, 1.0f), ViewProj);
  
   OUT.tex = inp.tex1;
   return OUT;
}

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

// simple pixel shader that just output the pixel
float4 ActorPixelShader(VS_OUTPUT inp) : COLOR0
{
   
   return float4(1, 1, 1, tex2D(BaseSampler, inp.tex).a);
}

VertexShader VSArray[5] = { compile vs_2_0 ActorShader(0),
			    compile vs_2_0 ActorShader(1),
			    compile vs_2_0 ActorShader(2),
   			    compile vs_2_0 ActorShader(3),
	 		    compile vs_2_0 ActorShader(4)
			  };




technique ActorsWhite
{
    pass pass0
    {
       VertexShader = ( VSArray[iNumBonePerVertex] );
       PixelShader = compile ps_2_0 ActorPixelShader();
    }
}");
            ActorWhite = ShadowGenTV.Scene.CreateShader("No Shadows Actor");
            ActorWhite.CreateFromEffectString(EffectString5);

            // Effect for MiniMeshWhite: per-instance world matrices as in the minimesh shadow
            // effect, with white output and the base alpha under alpha blending, in a technique
            // named shadowed.
            string EffectString6 =
(@"float4x3 World[52] : MINIMESH_WORLD;
float4x4 g_mCameraViewProj : VIEWPROJ;
float3 viewPosition : VIEWPOSITION;

///////////////////////////////////////////////////////////////////////////////
/// Textures & Samplers
///////////////////////////////////////////////////////////////////////////////

texture BaseTex : TEXTURE0;

sampler2D BaseSampler = sampler_state
{
    Texture = <BaseTex>;

	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
};

///////////////////////////////////////////////////////////////////////////////
/// Shadow Shader
///////////////////////////////////////////////////////////////////////////////

struct VS_SHADOWED_INPUT
{
	float4 Position : POSITION;
	float2 UV : TEXCOORD0;
	float2 Index : TEXCOORD3; //This is ALWAYS on 3.
};

struct VS_SHADOWED_OUTPUT
{
	float4 vScreenSpacePosition : POSITION;
	float2 UV : TEXCOORD0;
};

VS_SHADOWED_OUTPUT VS_Shadowed(VS_SHADOWED_INPUT IN) 
{
	VS_SHADOWED_OUTPUT OUT;
	
	float4x3 WorldMatrix = World[IN.Index.x];
	float4 WorldPos = float4(mul(IN.Position, WorldMatrix), 1);
	OUT.vScreenSpacePosition = mul(WorldPos, g_mCameraViewProj);

	OUT.UV = IN.UV;

	return OUT;
}


float4 PS_Shadowed(VS_SHADOWED_OUTPUT IN) : COLOR
{
	return float4(1, 1, 1, tex2D(BaseSampler, IN.UV).a);
}

technique shadowed
{
	pass pass0
	{
		AlphablendEnable = true;
		
		VertexShader = compile vs_3_0 VS_Shadowed();
		PixelShader = compile ps_3_0 PS_Shadowed();
	}
}");
            MiniMeshWhite = ShadowGenTV.Scene.CreateShader("No Shadow MiniMesh");
            MiniMeshWhite.CreateFromEffectString(EffectString6);

            //Set Texture.
            if (bBlurShadows)
            {
                // With blurring on, receivers sample the vertical-pass output, which Update
                // rewrites after each depth refresh; otherwise they sample Depth directly.
                Shadow.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
                ShadowActor.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
                ShadowMiniMesh.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
            }
            else
            {
                Shadow.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
                ShadowActor.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
                ShadowMiniMesh.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
            }
            
            //Blur Effect
            if (BlurShadows)
            {
                // 5 is the fallback for a value outside the four named modes.
                int Tap = 5;
                switch(BlurTaps)
                {
                    case GaussianBlurMode.Tap5:
                        Tap = 5;
                        break;
                    case GaussianBlurMode.Tap9:
                        Tap = 9;
                        break;
                    case GaussianBlurMode.Tap13:
                        Tap = 13;
                        break;
                    case GaussianBlurMode.Tap17:
                        Tap = 17;
                        break;
                }
                // Created last; Update reads its blurShader for both blur passes.
                Blur = new BlurEffect(Tap);
            }

        }

        /// <summary>
        /// Calls since the last depth refresh; the refresh runs once this exceeds updateshadow.
        /// </summary>
        int ShadowUpdate = 0;
        /// <summary>
        /// Refresh threshold counted in calls, not in time. With 10, the first refresh comes on the
        /// 12th Update call and later ones on every 11th, because the counter is reset to 0 and
        /// then incremented in the same call.
        /// </summary>
        public float updateshadow = 10;
        /// <summary>
        /// Call once per frame after CreatePSSM and before Render. Each call sets the aspect ratio
        /// and the shadow effects. On refresh calls it also fits the far plane, renders each
        /// split's depth, uploads the matrices, switches the effects back to shading and runs the
        /// blur. While ShadowOn is false the counter keeps rising, so the first call with it true
        /// after the threshold refreshes at once.
        /// </summary>
        public void Update(float dGameTime, TVViewport MainView, Boolean ShadowOn)
        {
            // Recomputed on each call so a resized viewport changes the width of the slices at the
            // next refresh.
            ShadowCam.AspectRatio = (float)ShadowGenTV.TV.GetViewport().GetWidth() / ShadowGenTV.TV.GetViewport().GetHeight();

            #region Shader Setup.
            // Render sets every object's shader back to null after drawing, so the caster lists
            // get their shadow effects again here. RenderDepthMap draws them without setting
            // shaders and relies on these assignments.
            foreach (TVMesh Mesh in Meshes)
            {
                Mesh.SetShader(Shadow);
            }
            foreach (TVLandscape Land in Lands)
            {
                Land.SetShader(Shadow);
            }

            foreach (TVMiniMesh MiniMesh in MiniMeshes)
            {
                MiniMesh.SetShader(ShadowMiniMesh);
            }

            foreach (TVActor Actor in Actors)
            {
                Actor.SetShader(ShadowActor);
            }
            #endregion
            if(ShadowUpdate > updateshadow && ShadowOn)
            {
                // Runs first so the far plane and, if it moved, the split distances are current
                // before the slices are built.
                AdjustCameraPlanes();

                //DepthMapping.
                Shadow.SetTechnique("depth");
                // With all three effects on their depth technique, the Render calls inside
                // RenderDepthMap write light-space depth instead of shading.
                ShadowActor.SetTechnique("depth");
                ShadowMiniMesh.SetTechnique("depth");
                TV_3DMATRIX lView;
                TV_3DMATRIX lProj;
                // Splits run from near to far, each writing one channel of the same Depth surface.
                for (int i = 0; i < nSplitCount; ++i)
                {
                    // Each split's light matrices are fitted to the camera frustum slice between
                    // two consecutive split distances, so faSplitDistances must hold
                    // nSplitCount + 1 entries in increasing order.
                    CalculateFrustumCorners(faSplitDistances[i], faSplitDistances[i + 1]);
                    // Fits the light view and orthographic projection around the corners just
                    // computed; RenderDepthMap stores both in slot i before drawing.
                    EnclosePoints(out lView, out lProj, i);
                    RenderDepthMap(i, lView, lProj);
                }

                //Render Shadows.
                Shadow.SetEffectParamMatrixArray("g_mShadowMap", maShadowMapTextureMatrices, nSplitCount);
                // Uploaded after the loop because RenderDepthMap fills both arrays one split at a
                // time.
                Shadow.SetEffectParamMatrixArray("g_mLightViewProj", maLightViewProjection, nSplitCount);
                // Switched back so the next Render call shades with the new matrices.
                Shadow.SetTechnique("shadowed");

                ShadowActor.SetEffectParamMatrixArray("g_mShadowMap", maShadowMapTextureMatrices, nSplitCount);
                ShadowActor.SetEffectParamMatrixArray("g_mLightViewProj", maLightViewProjection, nSplitCount);
                ShadowActor.SetTechnique("shadowed");

                ShadowMiniMesh.SetEffectParamMatrixArray("g_mShadowMap", maShadowMapTextureMatrices, nSplitCount);
                ShadowMiniMesh.SetEffectParamMatrixArray("g_mLightViewProj", maLightViewProjection, nSplitCount);
                ShadowMiniMesh.SetTechnique("shadowed");

                // RenderDepthMap leaves the write mask on the last split's channel; all four are
                // reopened so the blur passes and later drawing write full colour.
                ShadowGenTV.Scene.SetColorWriteEnable(true, true, true, true);
                
                #region Blur
                //Gaussian Blur
                if (BlurShadows)
                {
                    //Blur X
                    ShadowGenTV.ScreenFor2D.Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_TEXF_LINEAR);
                    // One texel in UV units; a 1024 map gives 0.0009765625. It follows
                    // nShadowMapSize, so a ChangeShadowRes call needs nothing else here.
                    TV_2DVECTOR v2dSize = new TV_2DVECTOR(1.0f / nShadowMapSize, 1.0f / nShadowMapSize);
                    Blur.blurShader.SetEffectParamVector2("texelSize", v2dSize);
                    // Pass 0 alone is enabled: it reads Depth and writes BlurXRen.
                    Blur.blurShader.SetPassEnable(0, true);
                    Blur.blurShader.SetPassEnable(1, false);
                    // Depth holds every split in its own channel, so one blur covers all splits at
                    // once.
                    Blur.blurShader.SetEffectParamTexture("texTexture", Depth.GetTexture());
                    BlurXRen.StartRender();
                    ShadowGenTV.ScreenFor2D.Draw_FullscreenQuadWithShader(Blur.blurShader, 0, 0, 1, 1);
                    BlurXRen.EndRender();

                    //Blur Y
                    Blur.blurShader.SetPassEnable(0, false);
                    // Pass 1 alone is enabled: it reads BlurXRen and writes BlurYRen, the texture
                    // the receivers sample.
                    Blur.blurShader.SetPassEnable(1, true);
                    Blur.blurShader.SetEffectParamTexture("texTexture", BlurXRen.GetTexture());
                    BlurYRen.StartRender();
                    ShadowGenTV.ScreenFor2D.Draw_FullscreenQuadWithShader(Blur.blurShader, 0, 0, 1, 1);
                    BlurYRen.EndRender();
                }
                #endregion
                ShadowUpdate = 0;
            }
            ShadowUpdate++;
        }

        /// <summary>
        /// Draws each list once with its effect and clears the shader afterwards, so no object
        /// keeps a shadow effect outside this call. Shadowed receivers output the shadow factor as
        /// grey with the base alpha. The white effects output 1, so objects in the NoShadow lists
        /// appear fully lit in this pass. The shadow effects use whichever technique Update last
        /// set.
        /// </summary>
        public void Render()
        {
            #region Lit Objects
            for (int i = 0; i < Meshes.Count; i++)
            {
                Meshes[i].SetShader(Shadow);
                Meshes[i].Render();
                Meshes[i].SetShader(null);
            }
            for (int i = 0; i < MeshesNoShadow.Count; i++)
            {
                MeshesNoShadow[i].SetShader(MeshWhite);
                MeshesNoShadow[i].Render();
                MeshesNoShadow[i].SetShader(null);
            }

            // Minimeshes use the instanced effects, which read per-instance world matrices.
            for (int i = 0; i < MiniMeshes.Count; i++)
            {
                MiniMeshes[i].SetShader(ShadowMiniMesh);
                MiniMeshes[i].Render();
                MiniMeshes[i].SetShader(null);
            }
            for (int i = 0; i < MiniMeshesNoShadow.Count; i++)
            {
                MiniMeshesNoShadow[i].SetShader(MiniMeshWhite);
                MiniMeshesNoShadow[i].Render();
                MiniMeshesNoShadow[i].SetShader(null);
            }
            
            // Actors use the skinned effects, whose vertex shader is chosen by the actor's bones
            // per vertex.
            for (int i = 0; i < Actors.Count; i++)
            {
                Actors[i].SetShader(ShadowActor);
                Actors[i].Render();
                Actors[i].SetShader(null);
            }
            for (int i = 0; i < ActorsNoShadow.Count; i++)
            {
                ActorsNoShadow[i].SetShader(ActorWhite);
                ActorsNoShadow[i].Render();
                ActorsNoShadow[i].SetShader(null);
            }
            for (int i = 0; i < ParticlesNoShadow.Count; i++)
            {
                // Billboard shaders are set per emitter, so each emitter gets MeshWhite before the
                // draw and null after it.
                for (int j = 0; j < ParticlesNoShadow[i].GetEmitterCount(); j++)
                    ParticlesNoShadow[i].SetBillboardShader(j, MeshWhite);
                ParticlesNoShadow[i].Render();
                for (int j = 0; j < ParticlesNoShadow[i].GetEmitterCount(); j++)
                    ParticlesNoShadow[i].SetBillboardShader(j, null);
            }

            // Landscapes share the mesh effects: casters get Shadow, and the NoShadow ones get
            // MeshWhite.
            for (int i = 0; i < Lands.Count; i++)
            {
                Lands[i].SetShader(Shadow);
                Lands[i].Render();
                Lands[i].SetShader(null);
            }
            for (int i = 0; i < LandsNoShadow.Count; i++)
            {
                LandsNoShadow[i].SetShader(MeshWhite);
                LandsNoShadow[i].Render();
                LandsNoShadow[i].SetShader(null);
            }
            #endregion
        }

        //Float Arrays are bugged in TV3DSDK. Sorry.
        //Temp fix implemented.
        #region Matrix
        private void CalculateSplitDistances()
        {
            // Blends a logarithmic and a uniform split scheme, then uploads the far bounds.
            // Example with near 1, far 100, two splits and lambda 0.3: for i = 1 the fraction is
            // 0.5, the logarithmic term is 1 × 100^0.5 = 10 and the uniform term is 1 + 99 × 0.5 =
            // 50.5. The distance is 0.3 × 10 + 0.7 × 50.5 = 38.35, so the splits are [1, 38.35,
            // 100].
            float fClosePlane, fFarPlane;
            for (int i = 0; i < nSplitCount; i++)
            {
                // Fraction of the way through the splits, i / nSplitCount, reused for both
                // schemes; fClosePlane holds it until the uniform distance replaces it.
                fClosePlane = (float)i / nSplitCount;
                // Logarithmic scheme: near × (far / near) raised to the fraction.
                fFarPlane = ShadowCam.NearPlane * (float)System.Math.Pow(ShadowCam.FarPlane / ShadowCam.NearPlane, fClosePlane);
                fClosePlane = ShadowCam.NearPlane + (ShadowCam.FarPlane - ShadowCam.NearPlane) * fClosePlane;
                // Linear blend weighted by fSplitLambda.
                faSplitDistances[i] = fFarPlane * fSplitLambda + fClosePlane * (1.0f - fSplitLambda);
            }
            // The loop never writes the last entry. Fixing both ends keeps the first split
            // starting at the near plane and the last ending at the far plane.
            faSplitDistances[0] = ShadowCam.NearPlane;
            faSplitDistances[nSplitCount] = ShadowCam.FarPlane;
            //Set FarPlanes
            float[] Set = { faSplitDistances[1] };
            // Entries 1 to nSplitCount are each split's far bound, the values the effects' split
            // choice compares against.
            if (nSplitCount == 2) { float[] Set1 = { faSplitDistances[1], faSplitDistances[2] }; Set = Set1; }
            if (nSplitCount == 3) { float[] Set1 = { faSplitDistances[1], faSplitDistances[2], faSplitDistances[3], 0.0f }; Set = Set1; }
            if (nSplitCount == 4) { float[] Set1 = { faSplitDistances[1], faSplitDistances[2], faSplitDistances[3], faSplitDistances[4] }; Set = Set1; }


            // Only nSplitCount values are sent, which matches the float2, float3 or float4
            // the effect string declares for that split count.
            Shadow.SetEffectParamFloatArray("g_fSplitDistances", Set, nSplitCount);
            ShadowActor.SetEffectParamFloatArray("g_fSplitDistances", Set, nSplitCount);
            ShadowMiniMesh.SetEffectParamFloatArray("g_fSplitDistances", Set, nSplitCount);
        }

        /// <summary>
        /// Builds the camera basis, the half-sizes of the slice at fNear and fFar and the eight
        /// corners, then enlarges them by 1.8 about their centre. The view direction must not be
        /// parallel to (0, 1, 0), or the cross product for the right axis is zero.
        /// </summary>
        private void CalculateFrustumCorners(float fNear, float fFar)
        {
            float fFovY, fHNear, fWNear, fHFar, fWFar;
            TV_3DVECTOR vCenterNear = new TV_3DVECTOR(0.0f, 0.0f, 0.0f), vCenterFar;
            TV_3DVECTOR vCameraPos = ShadowCam.Position;
            TV_3DVECTOR vCameraLook = ShadowCam.LookAt;

            TV_3DVECTOR vFrustumDirection = MathHelpers.Vec3Normalize(vCameraLook - vCameraPos);
            // Left-handed basis: right = up × forward, then true up = forward × right. The second
            // is unit length without normalizing, since both inputs are unit and perpendicular.
            TV_3DVECTOR vCameraRight = MathHelpers.Vec3Normalize(MathHelpers.Vec3CrossProduct(vUpVector, vFrustumDirection));
            TV_3DVECTOR vCameraUp = MathHelpers.Vec3CrossProduct(vFrustumDirection, vCameraRight);

            //Calculate dimensins of near clipping plane
            fFovY = (float)System.Math.Tan(MathHelpers.DegreeToRadian(ShadowCam.FieldOfView * 0.5f)) * fNear;
            // Half-height at distance d is tan(fov / 2) × d, with the field of view in degrees.
            // Example: fov 60 and d = 1 give 0.577; with aspect 1.778, the half-width is 1.026.
            fHNear = fFovY;
            fWNear = fHNear * ShadowCam.AspectRatio;

            //Calculate dimensins of the casters visibility plane
            fFovY = (float)System.Math.Tan(MathHelpers.DegreeToRadian(ShadowCam.FieldOfView * 0.5f)) * fFar;
            fHFar = fFovY;
            fWFar = fHFar * ShadowCam.AspectRatio;

            //Calculate center points of each plane
            vCenterNear = vCameraPos + vFrustumDirection * fNear;
            vCenterFar = vCameraPos + vFrustumDirection * fFar;

            //Calculate the 8 corners
            vaFrustumCorners[0] = vCenterNear - vCameraRight * fWNear - vCameraUp * fHNear;
            // Corners 0 to 3 lie on the near plane and 4 to 7 on the far plane. Within each group,
            // even indices are left and odd right; the first pair is bottom and the second top.
            vaFrustumCorners[1] = vCenterNear + vCameraRight * fWNear - vCameraUp * fHNear;
            vaFrustumCorners[2] = vCenterNear - vCameraRight * fWNear + vCameraUp * fHNear;
            vaFrustumCorners[3] = vCenterNear + vCameraRight * fWNear + vCameraUp * fHNear;
            vaFrustumCorners[4] = vCenterFar - vCameraRight * fWFar - vCameraUp * fHFar;
            vaFrustumCorners[5] = vCenterFar + vCameraRight * fWFar - vCameraUp * fHFar;
            vaFrustumCorners[6] = vCenterFar - vCameraRight * fWFar + vCameraUp * fHFar;
            vaFrustumCorners[7] = vCenterFar + vCameraRight * fWFar + vCameraUp * fHFar;

            //Scale the frustum to be able to see a little behind the camera. Good for some shadow algorithms to have bigger area.
            float fScaleFactor = 1.8f;

            TV_3DVECTOR vCenter = new TV_3DVECTOR(0.0f, 0.0f, 0.0f);

            for (int i = 0; i < 8; ++i)
                vCenter += vaFrustumCorners[i];
            // Centroid of the eight corners, the point they are scaled about.
            vCenter /= 8.0f;

            // Each corner moves to centre + 1.8 × (corner − centre): a corner 10 units from the
            // centre ends 18 units away, so the slice EnclosePoints fits grows in every direction.
            for (int i = 0; i < 8; ++i) vaFrustumCorners[i] += (vaFrustumCorners[i] - vCenter) * (fScaleFactor - 1.0f);
        }
        /// <summary>
        /// Fits an orthographic light camera around the current corners. It builds a basis with the
        /// light direction as z, measures the corners' extent along each axis, centres the target
        /// in that box and pulls the eye back along the light. The light direction must not be
        /// parallel to (0, 1, 0), as a light pointing straight down would be, or the x-axis cross
        /// product is zero.
        /// </summary>
        private void EnclosePoints(out TV_3DMATRIX mLightView, out TV_3DMATRIX mLightProj, int nSplit)
        {
            float fDotValue;
            // Per-axis bounds and extents, indexed like vFrustumDirection: 0 is light x, 1 is
            // light y and 2 is along the light.
            float[] vMin = new float[3];
            float[] vMax = new float[3];
            float[] vLength = new float[3];
            TV_3DVECTOR[] vFrustumDirection = new TV_3DVECTOR[3];

            //Get frustum center.
            TV_3DVECTOR vCenter = new TV_3DVECTOR(0.0f, 0.0f, 0.0f);
            for (int i = 0; i < 3; ++i)
            {
                // float.MinValue is the most negative float, so the first corner replaces both
                // starting values on every axis.
                vMin[i] = float.MaxValue;
                vMax[i] = float.MinValue;
            }

            // Axis 0 is up × light and axis 1 is light × axis 0, all unit length, so dot products
            // with a corner give its coordinates in the light basis.
            vFrustumDirection[2] = LightDir;
            vFrustumDirection[0] = MathHelpers.Vec3Normalize(MathHelpers.Vec3CrossProduct(vUpVector, vFrustumDirection[2]));
            vFrustumDirection[1] = MathHelpers.Vec3Normalize(MathHelpers.Vec3CrossProduct(vFrustumDirection[2], vFrustumDirection[0]));

            for (int i = 0; i < 8; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    fDotValue = MathHelpers.Vec3DotProduct(vFrustumDirection[j], vaFrustumCorners[i]);

                    if (fDotValue < vMin[j]) vMin[j] = fDotValue;
                    if (fDotValue > vMax[j]) vMax[j] = fDotValue;
                }
            }

            //Length of the frustum.
            for (int i = 0; i < 3; ++i)
            {
                // Extent of the enlarged slice along each light axis; entries 0 and 1 become the
                // orthographic width and height, and entry 2 the depth.
                vLength[i] = vMax[i] - vMin[i];
                // Summing axis × (min + max) over the three orthogonal axes and halving gives the
                // world point at the middle of the box on every axis.
                vCenter += vFrustumDirection[i] * (vMin[i] + vMax[i]);
            }

            vCenter *= 0.5f;

            float SceneExtends = fExtraDistance;
            // Fixed 50-unit margin. The light eye stands this far, plus ExtraDistance, before the
            // slice, and the near distance of −50 reaches another 50 behind the eye.
            float fSceneBackExtendScale = 50.0f;
            // Far distance from the eye: box depth plus the margin plus ExtraDistance, which puts
            // the far plane exactly on the box's back face.
            float uFarPlane = vLength[2] + fSceneBackExtendScale + SceneExtends;

            // The eye sits half the box depth plus 50 plus ExtraDistance behind the centre.
            // Example: depth 40 with ExtraDistance 0 puts the eye 70 back, the box front at 50 and
            // its back at 90, which equals uFarPlane.
            TV_3DVECTOR vEyePos = vCenter - vFrustumDirection[2] * (vLength[2] * 0.5f + (fSceneBackExtendScale + SceneExtends));

            //Create view matrix from the eye position, frustum center, and up vector.
            mLightView = MathHelpers.MatrixLookAtLH(vEyePos, vCenter, vUpVector);

            //Create an orthographic projection matrix from length of the frustum
            mLightProj = MathHelpers.MatrixOrthoLH(vLength[0], vLength[1], -fSceneBackExtendScale, uFarPlane);

            fLightFarPlanes[nSplit] = uFarPlane;
        }

        /// <summary>
        /// Pulls the camera far plane in to the farthest point of the scene box, within the clamp
        /// limits, so the splits cover only the range the scene reaches. Split distances are
        /// recomputed only if that far plane changed.
        /// </summary>
        private void AdjustCameraPlanes()
        {
            //Calculate distance between scene bounding box and camera
            TV_3DMATRIX mView = MathHelpers.MatrixLookAtLH(ShadowCam.Position, ShadowCam.LookAt, vUpVector);
            float fDistanceSceneToCamera = 0.0f;

            float BBoxDistance;
            for (int i = 0; i < 8; ++i)
            {
                // The third column of the row-vector view matrix gives view-space z, x·m13 + y·m23
                // + z·m33 + m43: the vertex's distance along the view direction.
                BBoxDistance = pSceneBoundingBox.Vertices[i].x * mView.m13 + pSceneBoundingBox.Vertices[i].y * mView.m23 + pSceneBoundingBox.Vertices[i].z * mView.m33 + mView.m43;

                // The running maximum starts at 0, so a box entirely behind the camera yields 0,
                // and the clamp then lifts the result to MinFarPlane.
                if (BBoxDistance > fDistanceSceneToCamera)
                    fDistanceSceneToCamera = BBoxDistance;
            }
            fDistanceSceneToCamera += ShadowCam.NearPlane;
            // Example with limits 60 and 1000 and near plane 1: a farthest vertex 250 ahead gives
            // 251, which passes through; one 20 ahead gives 21, raised to 60.
            MathHelpers.Clamp(ref fDistanceSceneToCamera, ShadowCam.MinFarPlane, ShadowCam.MaxFarPlane);
            // This becomes the camera far plane read by CalculateSplitDistances as the last split
            // distance.
            ShadowCam.FarPlane = fDistanceSceneToCamera;

            // Recomputing only on a change means SplitLambda and NearPlane edits wait for a far
            // plane different from the last one.
            if (ShadowCam.FarPlane != ShadowCam.FarPlaneLastFrame)
            {
                CalculateSplitDistances();
                // Remembered so the next call can tell whether the split distances are stale.
                ShadowCam.FarPlaneLastFrame = ShadowCam.FarPlane;
            }
        }

        /// <summary>
        /// Stores split nSplit's matrices, points the Depth camera at the light and renders all
        /// four caster lists into that split's colour channel. The NoShadow lists are not drawn
        /// here, so they cast no shadows.
        /// </summary>
        private void RenderDepthMap(int nSplit, TV_3DMATRIX mView, TV_3DMATRIX mProj)
        {
            //Calculate view projection matrix and matrix for having the coordinates in texture space.
            maLightViewProjection[nSplit] = mView * mProj;
            // Appending the texture matrix gives a matrix that takes a world position straight to
            // that split's shadow-map UV.
            maShadowMapTextureMatrices[nSplit] = maLightViewProjection[nSplit] * mShadowMapTextureMatrix;
            // The inverse of a view matrix is the camera's world transform; that is what the Depth
            // camera receives, while the projection goes in unchanged.
            mView = MathHelpers.MatrixInverse(mView);
            // Only the split's own channel is writable, so each pass leaves the other splits'
            // channels intact.
            ShadowGenTV.Scene.SetColorWriteEnable(baSplitColorChannels[nSplit][0], baSplitColorChannels[nSplit][1], baSplitColorChannels[nSplit][2], baSplitColorChannels[nSplit][3]);
            
            //Render to our shadow Map
            Depth.GetCamera().SetMatrix(mView);
            Depth.GetCamera().SetCustomProjection(mProj);
            // Every effect declares the split index as g_fCurrentSplit.
            Shadow.SetEffectParamFloat("g_fCurrentSplit", nSplit);
            ShadowActor.SetEffectParamFloat("g_fCurrentSplit", nSplit);
            ShadowMiniMesh.SetEffectParamFloat("g_fCurrentSplit", nSplit);
            // The argument is false for split 0 and true afterwards, so the first split starts on
            // a cleared surface and later ones keep the channels already written in this refresh.
            Depth.StartRender(nSplit > 0);
            
            //Render desired objects.
            for (int i = 0; i < Meshes.Count; i++)
            {
                Meshes[i].Render();
            }
            for (int i = 0; i < MiniMeshes.Count; i++)
            {
                MiniMeshes[i].Render();
            }
            for (int i = 0; i < Lands.Count; i++)
            {
                Lands[i].Render();
            }
            for (int i = 0; i < Actors.Count; i++)
            {
                Actors[i].Render();
            }
            Depth.EndRender();
        }

        /// <summary>
        /// Widens the scene box by the mesh's two bounding corners and rebuilds the vertices
        /// AdjustCameraPlanes reads. Needs CreatePSSM first. Nothing in this class shrinks the box,
        /// so removed objects keep their share of it.
        /// </summary>
        public void AddMeshToSceneBoundingBox(TVMesh Mesh)
        {
            TV_3DVECTOR vecMin = new TV_3DVECTOR(0, 0, 0);
            TV_3DVECTOR vecMax = new TV_3DVECTOR(0, 0, 0);
            Mesh.GetBoundingBox(ref vecMin, ref vecMax, false);
            pSceneBoundingBox.Merge(vecMin);
            pSceneBoundingBox.Merge(vecMax);
            pSceneBoundingBox.ConstructEverything();
        }

        /// <summary>
        /// Same as the mesh version, for a landscape.
        /// </summary>
        public void AddLandToSceneBoundingBox(TVLandscape Land)
        {
            TV_3DVECTOR vecMin = new TV_3DVECTOR(0, 0, 0);
            TV_3DVECTOR vecMax = new TV_3DVECTOR(0, 0, 0);
            Land.GetBoundingBox(ref vecMin, ref vecMax);
            pSceneBoundingBox.Merge(vecMin);
            pSceneBoundingBox.Merge(vecMax);
            pSceneBoundingBox.ConstructEverything();
        }

        /// <summary>
        /// Same as the mesh version, for a minimesh.
        /// </summary>
        public void AddMiniMeshToSceneBoundingBox(TVMiniMesh MiniMesh)
        {
            TV_3DVECTOR vecMin = new TV_3DVECTOR(0, 0, 0);
            TV_3DVECTOR vecMax = new TV_3DVECTOR(0, 0, 0);
            MiniMesh.GetBoundingBox(ref vecMin, ref vecMax);
            pSceneBoundingBox.Merge(vecMin);
            pSceneBoundingBox.Merge(vecMax);
            pSceneBoundingBox.ConstructEverything();
        }

        //Object Lists
        public List<TVMesh> Meshes = new List<TVMesh>();
        /// <summary>
        /// Meshes, Lands, Actors and MiniMeshes cast shadows in RenderDepthMap and receive them in
        /// Render. The NoShadow lists and ParticlesNoShadow are drawn only in Render, with the
        /// white effects.
        /// </summary>
        public List<TVMesh> MeshesNoShadow = new List<TVMesh>();
        public List<TVLandscape> Lands = new List<TVLandscape>();
        public List<TVLandscape> LandsNoShadow = new List<TVLandscape>();
        public List<TVActor> Actors = new List<TVActor>();
        public List<TVActor> ActorsNoShadow = new List<TVActor>();
        public List<TVMiniMesh> MiniMeshes = new List<TVMiniMesh>();
        public List<TVMiniMesh> MiniMeshesNoShadow = new List<TVMiniMesh>();
        public List<TVParticleSystem> ParticlesNoShadow = new List<TVParticleSystem>();
        #endregion
        /// <summary>
        /// Draws the texture the receivers sample at 256 by 256 in the top-left of the screen;
        /// channel i holds split i.
        /// </summary>
        public void DebugRender()
        {
            ShadowGenTV.ScreenFor2D.Action_Begin2D();
            if (BlurShadows)
                ShadowGenTV.ScreenFor2D.Draw_Texture(BlurYRen.GetTexture(), 0, 0, 256, 256);
            else
                ShadowGenTV.ScreenFor2D.Draw_Texture(Depth.GetTexture(), 0, 0, 256, 256);
            ShadowGenTV.ScreenFor2D.Action_End2D();
        }

        /// <summary>
        /// Rebuilds Depth and both blur surfaces at ShadowRes, recomputes the texture matrix and
        /// rebinds texShadowMap. Needs CreatePSSM first, since the current Depth is destroyed here.
        /// The per-split matrices keep the old half-texel offset, and the new Depth stays blank,
        /// until the next depth refresh in Update.
        /// </summary>
        public void ChangeShadowRes(int ShadowRes)
        {
            // The old surface is destroyed before its replacement is made, and the reference is
            // cleared in between.
            Depth.Destroy();
            Depth = null;
            Depth = ShadowGenTV.Scene.CreateRenderSurface(ShadowRes, ShadowRes, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);
            // Cleared with black, as CreatePSSM clears it.
            Depth.SetBackgroundColor(ShadowGenTV.Globals.RGBA(0, 0, 0, 1));
            // BlurXRen and BlurYRen exist only if blur was enabled at creation.
            BlurXRen?.Destroy();
            BlurYRen?.Destroy();
            BlurXRen = null;
            BlurYRen = null;
            // Unlike CreatePSSM, this creates both blur surfaces whether or not blurring is on,
            // which is what lets BlurShadows switch blurring on later.
            BlurXRen = ShadowGenTV.Scene.CreateRenderSurface(ShadowRes, ShadowRes, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);
            BlurYRen = ShadowGenTV.Scene.CreateRenderSurface(ShadowRes, ShadowRes, true, CONST_TV_RENDERSURFACEFORMAT.TV_A16B16G16R16F);
            BlurXRen.SetNewCamera(ShadowGenTV.TV.GetCamera());
            BlurYRen.SetNewCamera(ShadowGenTV.TV.GetCamera());
            // Stored before k is recomputed from it, and before Update next derives the blur texel
            // size from it.
            nShadowMapSize = ShadowRes;
            //Because UV (0, 0) is in the upper left corner of a texture, and our texture space use UV like OpenGL ((0, 0) in the lower left corner).
            float k = 0.5f + (0.5f / nShadowMapSize);
            // Example: a 2048 map gives k = 0.500244140625, half a 2048 texel past 0.5.
            mShadowMapTextureMatrix = new TV_3DMATRIX(0.5f, 0.0f, 0.0f, 0.0f,
                                                        0.0f, -0.5f, 0.0f, 0.0f,
                                                        0.0f, 0.0f, 1.0f, 0.0f,
                                                        k, k, 0.0f, 1.0f);

            // Binds the new surfaces. The old textures were destroyed above, so the effects must
            // not keep pointing at them.
            if (bBlurShadows)
            {
                Shadow.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
                ShadowActor.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
                ShadowMiniMesh.SetEffectParamTexture("texShadowMap", BlurYRen.GetTexture());
            }
            else
            {
                Shadow.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
                ShadowActor.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
                ShadowMiniMesh.SetEffectParamTexture("texShadowMap", Depth.GetTexture());
            }
        }
        #endregion
    }
}
