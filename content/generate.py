#!/usr/bin/python3
"""Makes the game's placeholder content: every asset the code loads, as MonoGame XNB files.

Missing art is a blank placeholder: each texture is one flat colour (maybe transparent), each
sound a short quiet tone, each song a quiet tone in an Ogg Vorbis file beside its XNB. Fonts are
rasterised from DejaVu so text is readable. Effects are MGFX (version 10, OpenGL profile) with
one pass whose pixel shader draws the texture times the vertex colour, and the parameters the
code sets. Run by the build: generate.py <output Content folder>. Needs Debian's python3-pil,
fonts-dejavu-core and vorbis-tools (oggenc).
"""
import io
import math
import os
import struct
import subprocess
import sys
import tempfile
import wave

from PIL import Image, ImageDraw, ImageFont

FONT_DIR = '/usr/share/fonts/truetype/dejavu/'
SCREEN = (1280, 720)
CLEAR = (0, 0, 0, 0)
WHITE = (255, 255, 255, 255)
GREY = (170, 170, 170, 255)

# name: (width, height, RGBA)
TEXTURES = {
    'BlackScreen': SCREEN + ((0, 0, 0, 160),),
    'title': SCREEN + (CLEAR,),
    'title_shark': SCREEN + (CLEAR,),
    'help': SCREEN + ((0, 20, 40, 150),),
    'buyInfo': SCREEN + (CLEAR,),
    'rankingTable': SCREEN + ((0, 20, 40, 110),),
    'fishSizeInfo': (400, 150, (40, 80, 120, 160)),
    'multiDotInfo': (300, 100, (40, 80, 120, 160)),
    'guiInfo': (250, 120, (40, 80, 120, 160)),
    'Maps/Map_wreck': SCREEN + ((40, 110, 160, 255),),
    'Maps/WaterMask': SCREEN + ((128, 128, 128, 255),),
    'Maps/caustic': (256, 256, WHITE),
    'Maps/Water_Plants': SCREEN + (CLEAR,),
    'Maps/Water_Plants2': SCREEN + (CLEAR,),
    'Maps/Water_Plants3': SCREEN + (CLEAR,),
    'Sprites/Fishes_shape': (1024, 1024, (230, 140, 40, 255)),
    'Sprites/Fishes_glow': (1024, 1024, (255, 255, 255, 128)),
    'Sprites/Fishes_color': (1024, 1024, WHITE),
    'Sprites/Fishes_spots': (1024, 1024, WHITE),
    'Sprites/Fishes_eyes': (1024, 1024, CLEAR),
    # Half the sheet, opaque in every fish cell, so fish collide.
    'Sprites/Fishes_collision': (512, 512, WHITE),
    'DebugLine': (4, 4, WHITE),
    'pixel': (1, 1, WHITE),
    'shadow': (128, 32, (40, 40, 40, 255)),
    'exclamation': (64, 64, (255, 60, 40, 255)),
    'bubble': (32, 32, (200, 230, 255, 255)),
    'DNA': (64, 64, (120, 255, 120, 255)),
    'smallBlood': (32, 32, (200, 0, 0, 255)),
    'smallBlood2': (32, 32, (200, 0, 0, 255)),
    'smallBlood3': (32, 32, (200, 0, 0, 255)),
    'fishbone1': (64, 32, (235, 235, 225, 255)),
    'fishbone2': (64, 32, (235, 235, 225, 255)),
    'circle': (32, 32, WHITE),
    'star': (32, 32, (255, 240, 150, 255)),
    'warp': (256, 128, WHITE),
    'infobar': (64, 64, (20, 40, 80, 255)),
    'infobar_glow': (64, 64, (80, 120, 180, 255)),
    'bar': (256, 24, WHITE),
    'bar_frame': (256, 24, CLEAR),
    'bar_glow': (256, 24, WHITE),
    'heart': (32, 32, (220, 30, 60, 255)),
    'heart_glow': (32, 32, WHITE),
    'arrow': (32, 32, WHITE),
    'dot': (32, 32, (255, 230, 0, 255)),
    'skull': (32, 32, (230, 230, 230, 255)),
    'playerFlash': (320, 720, (255, 255, 255, 90)),
    'IconP1': (64, 64, WHITE),
    'IconP2': (64, 64, (230, 40, 40, 255)),
    'IconP3': (64, 64, (40, 200, 40, 255)),
    'IconP4': (64, 64, (240, 220, 40, 255)),
    'Podium': (300, 150, (180, 150, 90, 255)),
    'medal_gold': (32, 32, (255, 200, 0, 255)),
    'medal_silver': (32, 32, (200, 200, 210, 255)),
    'medal_bronze': (32, 32, (205, 127, 50, 255)),
    'Frame250x110_f1': (250, 110, (100, 140, 200, 90)),
    'Frame250x110_f2': (250, 110, (255, 220, 120, 110)),
    'Frame250x110_fg': (250, 110, (0, 20, 50, 170)),
}
BUTTON_COLOURS = {'ButtonA': (40, 200, 40, 255), 'ButtonB': (220, 40, 40, 255),
                  'ButtonX': (40, 80, 230, 255), 'ButtonY': (240, 210, 30, 255)}
for button in ['back', 'ButtonA', 'ButtonB', 'ButtonX', 'ButtonY', 'ButtonLB5', 'ButtonRB5',
               'ButtonLT5', 'ButtonRT5', 'start', 'stick', 'dpadd', 'dpadl', 'dpadr', 'dpadu',
               'dpadud', 'dpadlr']:
    TEXTURES['Buttons/' + button] = (64, 64, BUTTON_COLOURS.get(button, GREY))

# name: (font file, pixel size)
FONTS = {
    'Fonts/MenuFont': ('DejaVuSans-Bold.ttf', 40),
    'Fonts/Prototype24': ('DejaVuSansMono.ttf', 24),
    'Fonts/SplashLogoFont': ('DejaVuSans-Bold.ttf', 72),
}

SOUNDS = ['eat1', 'eat2', 'eat3', 'eat4', 'eat5', 'eat6', 'eat7', 'eat8', 'splash', 'splash2',
          'mniammniam', 'zojoj2', 'underwater_slow', 'fart', 'Join', 'join', 'ply2plykill',
          'levelup', 'unlock', 'spawn', 'dnaeat', 'grow', 'menuselect', 'bulbul', 'auc',
          'LogoSound5']

SONGS = ['Beach Party', 'Chee Zee Beach', 'B-Roll (ska)', 'B-Roll', 'Stealth Groover']

# Parameter classes and types as MonoGame numbers them.
SCALAR, VECTOR, OBJECT = 0, 1, 3
SINGLE, TEXTURE2D = 3, 7
FLOAT = (SCALAR, SINGLE, 1, 1)
FLOAT2 = (VECTOR, SINGLE, 1, 2)
FLOAT3 = (VECTOR, SINGLE, 1, 3)
FLOAT4 = (VECTOR, SINGLE, 1, 4)
TEXTURE = (OBJECT, TEXTURE2D, 0, 0)
SAMPLES = 15

# name: (technique, [(parameter, kind, elements)])
EFFECTS = {
    'SpriteShader': ('Technique1', [('ViewportSize', FLOAT2, 0)]),
    'shaders/HDWater': ('Technique1', [
        ('Strength', FLOAT, 0), ('Angle', FLOAT, 0), ('Scale', FLOAT, 0),
        ('Texture', TEXTURE, 0), ('DistortTexture', TEXTURE, 0), ('WaveOffset', FLOAT, 0),
        ('Water', TEXTURE, 0), ('HorizontalWave', FLOAT, 0),
        ('SampleOffsets', FLOAT2, SAMPLES), ('SampleWeights', FLOAT, SAMPLES),
        ('CausticStrength', FLOAT, 0), ('CausticDensity', FLOAT, 0), ('Color', FLOAT3, 0)]),
    'shaders/HDFish': ('Technique1', [
        ('Texture1', TEXTURE, 0), ('Texture2', TEXTURE, 0), ('Texture3', TEXTURE, 0),
        ('UVShape', FLOAT2, 0), ('UVColor', FLOAT2, 0), ('UVSpot', FLOAT2, 0),
        ('BodyColor', FLOAT4, 0), ('EnvColor', FLOAT4, 0)]),
    'shaders/HDStroke': ('Technique1', [
        ('Texture', TEXTURE, 0), ('SampleOffsets', FLOAT2, SAMPLES),
        ('SampleWeights', FLOAT, SAMPLES)]),
    'shaders/HDFadeMask': ('Technique1', []),
    'shaders/LogoGodRays': ('Technique1', [
        ('Power', FLOAT, 0), ('DistFactor', FLOAT, 0), ('ScreenLightPos', FLOAT2, 0)]),
    'shaders/GaussianBlur': ('GaussianBlur', [
        ('Texture', TEXTURE, 0), ('SampleOffsets', FLOAT2, SAMPLES),
        ('SampleWeights', FLOAT, SAMPLES)]),
}

# Samples the sprite texture and multiplies by the vertex colour, using the varyings of
# MonoGame's sprite vertex shader.
PIXEL_SHADER = b'''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
'''

READER_TEXTURE = 'Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics'
READER_SOUND = 'Microsoft.Xna.Framework.Content.SoundEffectReader, Microsoft.Xna.Framework'
READER_SONG = 'Microsoft.Xna.Framework.Content.SongReader, Microsoft.Xna.Framework'
READER_INT = 'Microsoft.Xna.Framework.Content.Int32Reader, Microsoft.Xna.Framework'
READER_EFFECT = 'Microsoft.Xna.Framework.Content.EffectReader, Microsoft.Xna.Framework.Graphics'
READER_FONT = [
    'Microsoft.Xna.Framework.Content.SpriteFontReader, Microsoft.Xna.Framework.Graphics',
    READER_TEXTURE,
    'Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]',
    'Microsoft.Xna.Framework.Content.RectangleReader, Microsoft.Xna.Framework',
    'Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib]]',
    'Microsoft.Xna.Framework.Content.CharReader, Microsoft.Xna.Framework',
    'Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]',
    'Microsoft.Xna.Framework.Content.Vector3Reader, Microsoft.Xna.Framework',
]


def uleb(n):
    """A 7-bit encoded integer, as BinaryReader.Read7BitEncodedInt reads it."""
    out = bytearray()
    while True:
        byte = n & 0x7F
        n >>= 7
        if n:
            out.append(byte | 0x80)
        else:
            out.append(byte)
            return bytes(out)


def string(s):
    data = s.encode('utf-8')
    return uleb(len(data)) + data


def i32(n):
    return struct.pack('<i', n)


def xnb(readers, body):
    """An uncompressed DesktopGL XNB: header, type readers, no shared resources, the object."""
    content = uleb(len(readers)) + b''.join(string(r) + i32(0) for r in readers) + uleb(0) + body
    return b'XNBd' + bytes([5, 0]) + struct.pack('<I', 10 + len(content)) + content


def texture_body(width, height, rgba):
    """Texture2DReader data: SurfaceFormat.Color, one level of RGBA bytes."""
    return i32(0) + i32(width) + i32(height) + i32(1) + i32(len(rgba)) + rgba


def texture(width, height, colour):
    return xnb([READER_TEXTURE], uleb(1) + texture_body(width, height, bytes(colour) * (width * height)))


def font(file_name, size):
    """A SpriteFont of the printable ASCII characters; each glyph is a cell one line high and
    its advance wide, so the cropping offsets and bearings are zero."""
    face = ImageFont.truetype(FONT_DIR + file_name, size)
    ascent, descent = face.getmetrics()
    line = ascent + descent
    chars = [chr(c) for c in range(32, 127)]
    width = 1024
    cells = []
    x = y = 0
    gap = 4  # keeps a glyph that overhangs its cell off its neighbours
    for c in chars:
        w = max(1, int(math.ceil(face.getlength(c))))
        if x + w > width:
            x, y = 0, y + line + gap
        cells.append((x, y, w, line))
        x += w + gap
    height = y + line
    image = Image.new('L', (width, height), 0)
    draw = ImageDraw.Draw(image)
    for c, (cx, cy, w, h) in zip(chars, cells):
        draw.text((cx, cy), c, font=face, fill=255)
    # White glyphs whose alpha is the coverage, not premultiplied.
    rgba = b''.join(bytes((255, 255, 255, a)) for a in image.tobytes())

    body = uleb(1)
    body += uleb(2) + texture_body(width, height, rgba)
    body += uleb(3) + i32(len(cells)) + b''.join(struct.pack('<4i', *cell) for cell in cells)
    body += uleb(3) + i32(len(cells)) + b''.join(struct.pack('<4i', 0, 0, w, h) for (_, _, w, h) in cells)
    body += uleb(5) + i32(len(chars)) + b''.join(c.encode('ascii') for c in chars)
    # Lines advance by the font size, a little less than a glyph cell, as the layouts expect.
    body += i32(size) + struct.pack('<f', 0)
    body += uleb(7) + i32(len(cells)) + b''.join(struct.pack('<3f', 0, w, 0) for (_, _, w, _) in cells)
    body += b'\x01' + b'?'
    return xnb(READER_FONT, body)


def tone(seconds, rate=22050, frequency=440.0, amplitude=1500):
    """Mono 16-bit PCM samples of a quiet sine tone."""
    count = int(seconds * rate)
    return b''.join(struct.pack('<h', int(amplitude * math.sin(2 * math.pi * frequency * i / rate)))
                    for i in range(count))


def sound(seconds=0.2, rate=22050):
    pcm = tone(seconds, rate)
    # WAVEFORMATEX: PCM, mono, rate, bytes per second, block align, bits, no extra bytes.
    header = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0)
    body = i32(len(header)) + header + i32(len(pcm)) + pcm + i32(0) + i32(len(pcm)) + i32(int(seconds * 1000))
    return xnb([READER_SOUND], uleb(1) + body)


def song(folder, name, seconds=8.0, rate=22050):
    """A Song XNB naming an Ogg Vorbis file beside it, made by oggenc from a quiet tone."""
    with tempfile.TemporaryDirectory() as tmp:
        wav = os.path.join(tmp, 'song.wav')
        with wave.open(wav, 'wb') as w:
            w.setnchannels(1)
            w.setsampwidth(2)
            w.setframerate(rate)
            w.writeframes(tone(seconds, rate, 330.0))
        subprocess.run(['oggenc', '-Q', '-o', os.path.join(folder, name + '.ogg'), wav], check=True)
    return xnb([READER_SONG, READER_INT], uleb(1) + string(name + '.ogg') + uleb(2) + i32(int(seconds * 1000)))


def parameters(params):
    out = i32(len(params))
    for name, (klass, kind, rows, columns), elements in params:
        out += bytes([klass, kind]) + string(name) + string('') + i32(0) + bytes([rows, columns])
        if elements:
            element = (klass, kind, rows, columns)
            out += parameters([('', element, 0)] * elements) + i32(0)
        else:
            out += i32(0) + i32(0)
            if kind == SINGLE:
                out += struct.pack('<f', 0) * (rows * columns)
    return out


def effect(name, technique, params):
    """MGFX version 10 for the OpenGL profile: no constant buffers, one pixel shader, the
    parameters, one technique with one pass named Pass0."""
    mgfx = b'MGFX' + bytes([10, 0]) + struct.pack('<i', hash_key(name))
    mgfx += i32(0)
    mgfx += i32(1) + b'\x00' + i32(len(PIXEL_SHADER)) + PIXEL_SHADER + b'\x00' + b'\x00' + b'\x00'
    mgfx += parameters(params)
    mgfx += i32(1) + string(technique) + i32(0)
    mgfx += i32(1) + string('Pass0') + i32(0) + i32(-1) + i32(0) + b'\x00\x00\x00'
    mgfx += b'MGFX'
    return xnb([READER_EFFECT], uleb(1) + i32(len(mgfx)) + mgfx)


def hash_key(name):
    """Effects are cached by this key, so each effect gets its own."""
    key = 0
    for c in name.encode('ascii'):
        key = (key * 31 + c) & 0x7FFFFFFF
    return key


def write(root, name, data):
    path = os.path.join(root, name + '.xnb')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def main():
    root = sys.argv[1]
    for name, (width, height, colour) in TEXTURES.items():
        write(root, name, texture(width, height, colour))
    for name, (file_name, size) in FONTS.items():
        write(root, name, font(file_name, size))
    for name in SOUNDS:
        write(root, 'sfx/' + name, sound())
    os.makedirs(os.path.join(root, 'music'), exist_ok=True)
    for name in SONGS:
        write(root, 'music/' + name, song(os.path.join(root, 'music'), name))
    for name, (technique, params) in EFFECTS.items():
        write(root, name, effect(name, technique, params))


if __name__ == '__main__':
    main()
