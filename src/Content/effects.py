#!/usr/bin/env python3
"""Writes effects.xnb, the "effects" asset, from effects.vert and effects.frag.

MonoGame cannot build an .fx here, and the DesktopGL runtime only ever takes GLSL text, so this
packs the two hand-written shaders into an MGFX effect (version 11, OpenGL profile) inside an XNB:
one technique "Textured" with one pass, and the parameters xWorld, xView, xProjection and xTexture.
No sampler state is baked in. Run: python3 effects.py (beside the shaders); effects.xnb is committed.
"""
import os, struct, zlib

here = os.path.dirname(os.path.abspath(__file__))


def string(text):
    data, size, out = text.encode(), len(text.encode()), b""
    while size >= 0x80:
        out += bytes([size & 0x7F | 0x80])
        size >>= 7
    return out + bytes([size]) + data


def shader(is_vertex, file, samplers, cbuffers, attributes):
    code = open(os.path.join(here, file), "rb").read()
    out = struct.pack("<?", is_vertex) + string(file) + string("main") + struct.pack("<i", len(code)) + code
    out += bytes([len(samplers)])
    for name, parameter in samplers:  # Sampler2D on texture and sampler slot 0, no state
        out += bytes([0, 0, 0]) + struct.pack("<?", False) + string(name) + bytes([parameter])
    out += bytes([len(cbuffers)] + cbuffers) + bytes([len(attributes)])
    for name, usage in attributes:
        out += string(name) + bytes([usage, 0]) + struct.pack("<h", -1)
    return out


def matrix(name):
    identity = [1.0 if i % 5 == 0 else 0.0 for i in range(16)]
    return bytes([2, 3]) + string(name) + string("") + struct.pack("<i", 0) + bytes([4, 4]) \
        + struct.pack("<ii", 0, 0) + struct.pack("<16f", *identity)


body = struct.pack("<i", 1) + string("vs_uniforms_vec4") + struct.pack("<hi", 192, 3)
body += b"".join(struct.pack("<iH", i, 64 * i) for i in range(3))
body += struct.pack("<i", 2)
body += shader(True, "effects.vert", [], [0], [("vs_v0", 0), ("vs_v1", 2)])
body += shader(False, "effects.frag", [("ps_s0", 3)], [], [])
body += struct.pack("<i", 4) + matrix("xWorld") + matrix("xView") + matrix("xProjection")
body += bytes([3, 7]) + string("xTexture") + string("") + struct.pack("<i", 0) + bytes([0, 0]) + struct.pack("<ii", 0, 0)
body += struct.pack("<i", 1) + string("Textured") + struct.pack("<i", 0)
body += struct.pack("<i", 1) + string("Pass0") + struct.pack("<iii", 0, 0, 1) + struct.pack("<???", False, False, False)
key = struct.unpack("<i", struct.pack("<I", zlib.crc32(body)))[0]
mgfx = b"MGFX" + bytes([11, 0]) + struct.pack("<i", key) + body + b"MGFX"

reader = string("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework") + struct.pack("<i", 0)
content = bytes([1]) + reader + bytes([0]) + bytes([1]) + struct.pack("<i", len(mgfx)) + mgfx
xnb = b"XNBd" + bytes([5, 0]) + struct.pack("<i", 10 + len(content)) + content
open(os.path.join(here, "effects.xnb"), "wb").write(xnb)
