Shader "Hidden/Desaturate" {
	Properties {
		_MainTex ("Base (RGB)", 2D) = "white" {}
		_Amount ("Desaturate Amount", Range(0, 1)) = 0
	}
	SubShader {
		Pass {
			ZTest Always Cull Off ZWrite Off

			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment frag
			#include "UnityCG.cginc"

			sampler2D _MainTex;
			float _Amount;

			fixed4 frag (v2f_img i) : SV_Target {
				fixed4 col = tex2D(_MainTex, i.uv);
				float grey = dot(col.rgb, float3(0.299, 0.587, 0.114));
				col.rgb = lerp(col.rgb, float3(grey, grey, grey), _Amount);
				return col;
			}
			ENDCG
		}
	}
	Fallback Off
}
