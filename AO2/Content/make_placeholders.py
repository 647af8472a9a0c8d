#!/usr/bin/env python3
"""Writes the blank placeholder content (PNG textures, .xnb sounds/models/animations, XACT files) beside
this script. With MGCB set to a dotnet-mgcb 3.8.3 executable it also builds the SpriteFonts from DejaVu."""
import os, struct, subprocess, sys, tempfile, zlib

ROOT = os.path.dirname(os.path.abspath(__file__))
RATE = 22050


def out(name, data):
    path = os.path.join(ROOT, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def png(name, w, h, rgba):
    """A one-colour RGBA PNG."""
    def chunk(kind, body):
        return struct.pack('>I', len(body)) + kind + body + struct.pack('>I', zlib.crc32(kind + body))
    rows = (b'\0' + bytes(rgba) * w) * h
    out(name + '.png', b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
        + chunk(b'IDAT', zlib.compress(rows, 9)) + chunk(b'IEND', b''))


def v7(n):
    """7-bit encoded int, as BinaryWriter writes it."""
    b = b''
    while n >= 0x80:
        b += bytes([n & 0x7F | 0x80])
        n >>= 7
    return b + bytes([n])


def s7(text):
    raw = text.encode('utf-8')
    return v7(len(raw)) + raw


def xnb(name, readers, body):
    """Uncompressed DesktopGL XNB: reader list, no shared resources, then the object as reader 1."""
    data = v7(len(readers)) + b''.join(s7(r) + struct.pack('<i', 0) for r in readers) + v7(0) + v7(1) + body
    out(name + '.xnb', b'XNBd\x05\x00' + struct.pack('<I', len(data) + 10) + data)


def silence(seconds):
    return bytes(int(RATE * seconds) * 2)


def sound(name):
    pcm = silence(0.1)
    fmt = struct.pack('<hhIIhhh', 1, 1, RATE, RATE * 2, 2, 16, 0)
    xnb(name, ['Microsoft.Xna.Framework.Content.SoundEffectReader'],
        struct.pack('<i', len(fmt)) + fmt + struct.pack('<i', len(pcm)) + pcm + struct.pack('<iii', 0, len(pcm) // 2, 100))


IDENTITY = struct.pack('<16f', 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)


def model(name):
    """One bone named Root, no meshes, no tag."""
    xnb(name, ['Microsoft.Xna.Framework.Content.ModelReader', 'Microsoft.Xna.Framework.Content.StringReader'],
        struct.pack('<I', 1) + v7(2) + s7('Root') + IDENTITY + b'\0' + struct.pack('<I', 0)
        + struct.pack('<i', 0) + b'\x01' + v7(0))


def animation(name):
    """Name, Length of one second in ticks, no keyframes, no expression keyframes."""
    xnb('Animations/' + name, ['CustomAvatarAnimation.CustomAvatarAnimationReader, Stubs'],
        s7(name) + struct.pack('<qii', 10_000_000, 0, 0))


def xact():
    """Engine with Global, Default and Music categories; bank "Wave Bank" of one second of silence;
    "Sound Bank" with the simple cue MenuMusic playing it in the Music category."""
    cats = [('Global', 2), ('Default', 2), ('Music', 3)]
    names = b''.join(c.encode() + b'\0' for c, _ in cats)
    body = b''.join(struct.pack('<BHHBHBB', 0xFF, 0, 0, 0, 0, 0xB4, vis) for _, vis in cats)
    end = 77 + len(body) + len(names)
    out('xMusic.xgs', b'XGSF' + struct.pack('<HHHIIB', 45, 42, 0, 0, 0, 3)
        + struct.pack('<HHHHHHH', len(cats), 0, 0x16, 0x16, 0, 0, 0)
        + struct.pack('<11I', 77, end, 0, 0, 0, 0, 77 + len(body), end, end, end, end) + body + names)

    pcm = silence(1.0)
    fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31
    entry = struct.pack('<IIiiii', len(pcm) // 2 << 4, fmt & 0xFFFFFFFF, 0, len(pcm), 0, 0)
    out('Wave Bank.xwb', b'WBND' + struct.pack('<ii', 46, 44)
        + struct.pack('<10i', 52, 84, 136, len(entry), 0, 0, 0, 0, 160, len(pcm))
        + struct.pack('<ii', 0, 1) + b'Wave Bank'.ljust(64, b'\0') + struct.pack('<iii', len(entry), 0, 4)
        + entry + pcm)

    cue = b'MenuMusic\0'
    out('Sound Bank.xsb', b'SDBK' + struct.pack('<HHHIIB', 45, 43, 0, 0, 0, 3)
        + struct.pack('<HHHHBHHH', 1, 0, 0xFFFF, 1, 1, 1, len(cue), 0)
        + struct.pack('<10I', 202, 0xFFFFFFFF, 219, 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF, 138, 0xFFFFFFFF,
                      0xFFFFFFFF, 207)
        + b'Sound Bank'.ljust(64, b'\0') + b'Wave Bank'.ljust(64, b'\0')
        + struct.pack('<BI', 0, 207) + struct.pack('<BHBhBHHB', 0, 2, 0xB4, 0, 0, 0, 0, 0) + cue)


FONTS = {'ArialBlackMedium': ('DejaVuSans-Bold', 28), 'PointsFont': ('DejaVuSans-Bold', 24),
         'ArialSmall': ('DejaVuSans', 18), 'menuFontSmall': ('DejaVuSans', 24), 'MessageBox': ('DejaVuSans', 22),
         'MenuFont': ('DejaVuSans', 36), 'GameFontLarge': ('DejaVuSans-Bold', 48),
         'ScoreboardSmall': ('DejaVuSans', 18), 'WaveMenu': ('DejaVuSans', 32)}


def fonts(mgcb):
    """Characters 32-126, '?' for any other; Color glyph textures in LZ4-compressed .xnb files."""
    with tempfile.TemporaryDirectory() as tmp:
        os.makedirs(os.path.join(tmp, 'obj'))
        args = [mgcb, '/platform:DesktopGL', '/outputDir:' + os.path.join(ROOT, 'Fonts'),
                '/intermediateDir:' + os.path.join(tmp, 'obj'), '/importer:FontDescriptionImporter',
                '/processor:FontDescriptionProcessor', '/processorParam:TextureFormat=Color', '/compress']
        for name, (face, size) in FONTS.items():
            path = os.path.join(tmp, name + '.spritefont')
            with open(path, 'w') as f:
                f.write(f'''<?xml version="1.0" encoding="utf-8"?>
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>/usr/share/fonts/truetype/dejavu/{face}.ttf</FontName><Size>{size}</Size><Spacing>0</Spacing>
    <UseKerning>true</UseKerning><Style>Regular</Style><DefaultCharacter>?</DefaultCharacter>
    <CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion></CharacterRegions>
  </Asset>
</XnaContent>
''')
            args.append('/build:' + name + '.spritefont')
        subprocess.run(args, check=True, cwd=tmp, env=dict(os.environ, DOTNET_ROLL_FORWARD='Major'))


GAMES = ['myFishtank', 'Avatar Cannon', 'Monster Talk', 'Avatar Rockets', 'TriggerFinger', 'myChristmas',
         'Fireplace', 'LighthouseGames']
QRCODES = ['myFishtank', 'AvatarCannon', 'MonsterTalk', 'AvatarRockets', 'TriggerFinger', 'myChristmas',
           'Fireplace', 'LighthouseGamesStudio']

if __name__ == '__main__':
    png('Menu/White', 4, 4, (255, 255, 255, 255))
    png('Line', 256, 2, (255, 255, 255, 255))
    png('Menu/Loading', 1280, 720, (20, 30, 70, 255))
    png('Menu/LoadingHelpScreen', 1280, 720, (20, 60, 35, 255))
    png('Menu/PressStart', 320, 40, (255, 170, 0, 255))
    png('Menu/Games/Next', 48, 48, (200, 225, 255, 255))
    png('Menu/Games/Previous', 48, 48, (200, 225, 255, 255))
    for i, game in enumerate(GAMES):
        png('Menu/Games/' + game, 400, 225, (40 + 25 * i, 90, 200 - 20 * i, 255))
        png('QRCodes/' + QRCODES[i], 200, 200, (235, 235, 235, 255))
    png('Scene/MenuScene/1', 1280, 720, (80, 130, 190, 255))
    png('Scene/MenuScene/Smudgy', 1280, 720, (0, 0, 0, 255))
    png('Scene/MenuScene/DarkEdges', 1280, 720, (0, 0, 0, 0))
    png('Scene/MenuScene/Cloud', 512, 128, (255, 255, 255, 40))
    png('Scene/Grass', 64, 16, (70, 140, 50, 255))
    png('Particles/Smoke', 32, 32, (160, 160, 160, 128))
    for s in ['swoosh', 'Back', 'Cannon/CannonBlast', 'Cannon/CannonBallRoll2', 'Cannon/SmashFence',
              'Cannon/BallLand', 'Enemies/Hit1', 'Fence/Damage1', 'Fence/Damage2', 'Fence/Damage3']:
        sound('SFX/' + s)
    for m in ['Bullets/CannonMesh', 'Bullets/CannonBall', 'Bullets/SmokeGrenade', 'Guns/Riot1', 'Guns/Riot2',
              'Guns/Riot3', 'Guns/Riot4', 'Scene/MenuScene/LayerFront', 'Scene/MenuScene/LayerBack',
              'Scene/MenuScene/BladePlane', 'Scene/Fence']:
        model(m)
    for a in ['Strafe Left', 'Strafe Right', 'Faint']:
        animation(a)
    xact()
    if os.environ.get('MGCB'):
        fonts(os.environ['MGCB'])
    else:
        print('MGCB not set: fonts left as they are', file=sys.stderr)
