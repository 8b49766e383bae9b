// Pixel shader of the "effects" asset: the colour comes from xTexture, bound to sampler slot 0.
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);
}
