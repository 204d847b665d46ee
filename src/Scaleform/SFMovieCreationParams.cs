/*
 * Packs the settings for creating a movie into one explicitly laid out struct for a native plugin.
 * The colour-only constructor fills every field and leaves the render-to-texture fields off and
 * zero. The texture constructor runs it first, then overwrites those fields from the given
 * RenderTexture.
 */
using UnityEngine; 
using System; 
using System.Runtime.InteropServices;

namespace Scaleform
{
	/// <summary>
	/// Offsets are fixed for the native reader, which expects 64 bytes in all; moving, resizing or
	/// reordering any field shifts what the plugin reads. The name reference sits after them, at an
	/// offset that a 64-bit reference can take without overlapping the int fields.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 4)]
	public struct SFMovieCreationParams
	{
		public SFMovieCreationParams(string name, int depth, int ox, int oy, int width, int height, IntPtr pdata, int length, 
			bool initFirstFrame, RenderTexture texture, Color32 bgColor, bool useBackgroundColor = false, ScaleModeType scaleModeType = ScaleModeType.SM_ShowAll, bool bAutoManageVP = true) : 
			this(name, depth, ox, oy, width, height, pdata, length, initFirstFrame, bgColor, useBackgroundColor, scaleModeType, bAutoManageVP)
		{
			// These assignments run after the chained constructor, so they replace its false and
			// zero defaults; with a null texture they stay false and 0.
			IsRenderToTexture = (texture != null);
			
			TexWidth = (uint)(texture != null ? texture.width : 0);
			TexHeight = (uint)(texture != null ? texture.height : 0);
			
			// Unity's bool conversion on the texture is also false for a destroyed object, while
			// the null checks above only test the reference.
			if(texture)
			{
				IntPtr texId = texture.GetNativeTexturePtr();
				// unchecked keeps only the low 32 bits of the native handle without raising an
				// overflow, so 0x100000010 becomes 0x10.
				TextureId = unchecked((uint)texId.ToInt64());
			}
			else
			{
				TextureId = 0;
			}
				
		}

		public SFMovieCreationParams(string name, int depth, int ox, int oy, int width, int height, IntPtr pdata, int length, 
			bool initFirstFrame, Color32 bgColor, bool useBackgroundColor = false, ScaleModeType scaleModeType = ScaleModeType.SM_ShowAll, bool bautoManageVP = true)
		{
			this.MovieName = name;
			this.OX = ox;
			this.OY = oy;
			this.Width = width;
			this.Height = height;
			this.Depth = depth;
			
			this.IsInitFirstFrame = initFirstFrame;
			this.IsAutoManageViewport = bautoManageVP;
			this.pData = pdata;
			this.Length = length;
			
			this.TheScaleModeType = scaleModeType;
			this.IsUseBackgroundColor = useBackgroundColor;
			
			this.IsRenderToTexture = false;
			this.TextureId = 0;
			this.TexWidth = 0;
			this.TexHeight = 0;
			
			// Each colour channel lands in its own byte at offsets 44 to 47, in red, green, blue,
			// alpha order.
			this.Red = bgColor.r;
			this.Green = bgColor.g;
			this.Blue = bgColor.b;
			this.Alpha = bgColor.a;
			
			// A non-zero pData marks the movie as an in-memory file; IntPtr.Zero leaves the flag
			// false.
			IsMemoryFile = (pdata != IntPtr.Zero);
			// Every constructed value carries 127 at offset 60, and the three pad bytes are
			// cleared so offsets 57 to 59 hold no leftover data.
			Sentinal = 127;
			IsPad0 = IsPad1 = IsPad2 = false;
		}
	
		[FieldOffset(64)]
		public string MovieName;
		[FieldOffset(4)]
		public int OX;
		[FieldOffset(8)]
		public int OY;
		[FieldOffset(12)]
		public int Width;
		[FieldOffset(16)]
		public int Height;
		[FieldOffset(20)]
		public IntPtr pData;
		[FieldOffset(24)]
		public int Length;
		[FieldOffset(28)]
		public ScaleModeType TheScaleModeType;
		[FieldOffset(32)]
		public bool IsInitFirstFrame;
		[FieldOffset(33)]
		public bool IsAutoManageViewport;
		[FieldOffset(34)]
		public bool IsUseBackgroundColor;
		[FieldOffset(35)]
		public bool IsRenderToTexture;
		[FieldOffset(36)]
		public uint TexWidth;
		[FieldOffset(40)]
		public uint TexHeight;
		[FieldOffset(44)]
		public byte Red;
		[FieldOffset(45)]
		public byte Green;
		[FieldOffset(46)]
		public byte Blue;
		[FieldOffset(47)]
		public byte Alpha;
		[FieldOffset(48)]
		public uint TextureId;
		[FieldOffset(52)]
		public int Depth;
		[FieldOffset(56)]
		public bool IsMemoryFile;
		[FieldOffset(57)]
		public bool IsPad0;
		[FieldOffset(58)]
		public bool IsPad1;
		[FieldOffset(59)]
		public bool IsPad2;
		[FieldOffset(60)]
		public uint Sentinal;
	}
}
