using System;
using MTV3D65;

namespace ShadowGen
{
	public class BlurEffect
	{
		public TVShader blurShader;

		int GaussianTaps = 17;
		double GaussianStandardDeviation = 0.05f;

		public BlurEffect(int Taps)
		{
            GaussianTaps = Taps;
			ReInitShader();
		}

		void ReInitShader()
		{
			GaussianStandardDeviation = GaussianKernel.IdealStandardDeviation(GaussianTaps);

			if (blurShader != null) blurShader.Destroy();

			blurShader = ShadowGenTV.Scene.CreateShader("Fast Guassian");
			blurShader.AddDefine("TAPS", Convert.ToString(GaussianTaps));

			const string effectFile = @"//#define TAPS 5
//#define TAPS 9
//#define TAPS 13
//#define TAPS 17

#define VIRTUAL_TAPS	1 + (TAPS - 1) / 2
#if VIRTUAL_TAPS == 3
	#define	LOOPS		3
#else
	#define LOOPS		6 - (VIRTUAL_TAPS - 1) / 2	// 4, 3, 2
#endif

shared float2 texelSize;

texture texTexture : TEXTURE0;
sampler sampTexture = sampler_state {
	Texture = (texTexture);
	MinFilter = Linear;
	MagFilter = Linear;
	MipFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

#if VIRTUAL_TAPS != 3
	const float centerTapWeight;
#endif

#if VIRTUAL_TAPS == 3 || VIRTUAL_TAPS == 7
	const float3 tapWeights, tapOffsets;
#elif VIRTUAL_TAPS == 5 || VIRTUAL_TAPS == 9
	const float4 tapWeights, tapOffsets;
#endif

struct VS_INPUT
{
	float4 position : POSITION;
	float2 texCoord : TEXCOORD0;
};
struct VS_OUTPUT
{
	#if VIRTUAL_TAPS != 3
		float2 centerTap : TEXCOORD0;	
	#endif

	#if VIRTUAL_TAPS == 3
		float2 taps[3] : TEXCOORD0;
	#elif VIRTUAL_TAPS == 5
		float2 taps[4] : TEXCOORD1;
	#elif VIRTUAL_TAPS == 7
		float2 positiveTaps[3] : TEXCOORD1;
		float2 negativeTaps[3] : TEXCOORD4;		
	#elif VIRTUAL_TAPS == 9
		float4 positiveTaps[2] : TEXCOORD1;
		float4 negativeTaps[2] : TEXCOORD3;
	#endif		
};
#define PS_INPUT VS_OUTPUT

VS_OUTPUT VS(const VS_INPUT IN, uniform float2 DIRECTION, out float4 outPosition : POSITION)
{
	outPosition = IN.position;

	VS_OUTPUT OUT;

	float2 centerTap = IN.texCoord + texelSize / 2;
	#if VIRTUAL_TAPS != 3
		OUT.centerTap = centerTap;
	#endif

	for(int i=0; i<LOOPS; i++) 
	{
		#if VIRTUAL_TAPS == 3
			float tapOffset = i * 1.5 - 1.5 + tapOffsets[i]; // { -1.5, 0, 1.5 }
			OUT.taps[i] = centerTap + tapOffset * DIRECTION * texelSize;

		#elif VIRTUAL_TAPS == 5
			float tapOffset = i * 2 - 3.5 + (i > 1 ? 1 : 0) + tapOffsets[i]; // { -3.5, -1.5, 1.5, 3.5 }
			OUT.taps[i] = centerTap + tapOffset * DIRECTION * texelSize;

		#elif VIRTUAL_TAPS == 7
			float tapOffset = i * 2 + 1.5 + tapOffsets[i]; // { 1.5, 3.5, 5.5 }
			OUT.positiveTaps[i] = centerTap + tapOffset * DIRECTION * texelSize;
			OUT.negativeTaps[i] = centerTap - tapOffset * DIRECTION * texelSize;

		#elif VIRTUAL_TAPS == 9
			float tapOffset = i * 4 + 1.5 + tapOffsets[i * 2]; // { 1.5, 5.5 }
			OUT.positiveTaps[i].xy = centerTap + tapOffset * DIRECTION * texelSize;
			OUT.negativeTaps[i].xy = centerTap - tapOffset * DIRECTION * texelSize;
			tapOffset = (i * 2 + 1) * 2 + 1.5 + tapOffsets[i * 2 + 1]; // { 3.5, 7.5 }
			OUT.positiveTaps[i].zw = centerTap + tapOffset * DIRECTION * texelSize;
			OUT.negativeTaps[i].zw = centerTap - tapOffset * DIRECTION * texelSize;			
		#endif
	}
	
	return OUT;
}

float4 PS(PS_INPUT IN) : COLOR
{
	#if VIRTUAL_TAPS == 3
		float3x4 samples;
	#elif VIRTUAL_TAPS == 5
		float4x4 samples;
	#elif VIRTUAL_TAPS == 7
		float3x4 positiveSamples;
		float3x4 negativeSamples;
	#elif VIRTUAL_TAPS == 9
		float4x4 positiveSamples;
		float4x4 negativeSamples;
	#endif
	
	#if VIRTUAL_TAPS != 3
		float4 centerSample = tex2D(sampTexture, IN.centerTap) * centerTapWeight;
	#endif

	for(int i=0; i<LOOPS; i++)
	{
		#if VIRTUAL_TAPS == 3 || VIRTUAL_TAPS == 5
			samples[i] = tex2D(sampTexture, IN.taps[i]);
		#elif VIRTUAL_TAPS == 7
			positiveSamples[i] = tex2D(sampTexture, IN.positiveTaps[i]);
			negativeSamples[i] = tex2D(sampTexture, IN.negativeTaps[i]);
		#elif VIRTUAL_TAPS == 9
			positiveSamples[i*2] = tex2D(sampTexture, IN.positiveTaps[i].xy);
			negativeSamples[i*2] = tex2D(sampTexture, IN.negativeTaps[i].xy);
			positiveSamples[i*2+1] = tex2D(sampTexture, IN.positiveTaps[i].zw);
			negativeSamples[i*2+1] = tex2D(sampTexture, IN.negativeTaps[i].zw);
		#endif
	}
	
	return 
		#if VIRTUAL_TAPS != 3
			centerSample +
		#endif
		#if VIRTUAL_TAPS == 3 || VIRTUAL_TAPS == 5
			mul(tapWeights, samples)
		#else
			mul(tapWeights, positiveSamples) + mul(tapWeights, negativeSamples)
		#endif
	;
}

technique ShaderModel3 {
	pass Horizontal {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_3_0 VS(float2(1, 0));
		PixelShader = compile ps_3_0 PS();
	}
	pass Vertical {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_3_0 VS(float2(0, 1));
		PixelShader = compile ps_3_0 PS();
	}		
}
technique ShaderModel2a {
	pass Horizontal {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(1, 0));
		PixelShader = compile ps_2_a PS();
	}
	pass Vertical {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(0, 1));
		PixelShader = compile ps_2_a PS();
	}		
}
technique ShaderModel2b {
	pass Horizontal {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(1, 0));
		PixelShader = compile ps_2_b PS();
	}
	pass Vertical {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(0, 1));
		PixelShader = compile ps_2_b PS();
	}		
}
technique ShaderModel2 {
	pass Horizontal {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(1, 0));
		PixelShader = compile ps_2_0 PS();
	}
	pass Vertical {
		AlphablendEnable = false;
		AlphaTestEnable = false;
		VertexShader = compile vs_2_0 VS(float2(0, 1));
		PixelShader = compile ps_2_0 PS();
	}		
}";


			blurShader.CreateFromEffectString(effectFile);

			CalculateWeights();
		}

		/// <summary>
		/// Sets the tap weights and offsets for the current tap count and standard deviation.
		/// </summary>
		void CalculateWeights()
		{
			float[] weights, offsets;

			GaussianKernel.GetFastWeights(GaussianTaps, GaussianStandardDeviation, out weights, out offsets);

			if (GaussianTaps != 5)
				blurShader.SetEffectParamFloat("centerTapWeight", weights[0]);

            switch (GaussianTaps)
            {
                case 5:
                    blurShader.SetEffectParamVector3("tapWeights", new TV_3DVECTOR(weights[1], weights[0], weights[1]));
                    blurShader.SetEffectParamVector3("tapOffsets", new TV_3DVECTOR(-offsets[1], offsets[0], offsets[1]));
                    break;
                case 9:
                    blurShader.SetEffectParamVector4("tapWeights", new TV_4DVECTOR(weights[2], weights[1], weights[1], weights[2]));
                    blurShader.SetEffectParamVector4("tapOffsets", new TV_4DVECTOR(-offsets[2], -offsets[1], offsets[1], offsets[2]));
                    break;
                case 13:
                    blurShader.SetEffectParamVector3("tapWeights", new TV_3DVECTOR(weights[1], weights[2], weights[3]));
                    blurShader.SetEffectParamVector3("tapOffsets", new TV_3DVECTOR(offsets[1], offsets[2], offsets[3]));
                    break;
                case 17:
                    blurShader.SetEffectParamVector4("tapWeights", new TV_4DVECTOR(weights[1], weights[2], weights[3], weights[4]));
                    blurShader.SetEffectParamVector4("tapOffsets", new TV_4DVECTOR(offsets[1], offsets[2], offsets[3], offsets[4]));
                    break;
            }
		}

        public void Update()
        {

        }

        public void PreDraw()
        { 
        }

        public void PostDraw()
        {
        }
    }
}
