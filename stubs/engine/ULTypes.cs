// Stand-in for the native dictionary engine behind DALNETRA (the real engine is not available):
// the native types, memory and strings, in the block sizes and byte offsets DALNETRA reads and writes.
// Blocks that carry engine state hold a GCHandle to a managed object at offset 0.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>Language codes, the same numbers as DALNETRALanguage.</summary>
public enum ULLanguage
{
	kULNeutralLanguage = 0, kULEnglish = 1, kULFrench = 2, kULSpanish = 3, kULGerman = 4, kULItalian = 5,
	kULPortuguese = 6, kULNorwegian = 7, kULLatin = 8, kULEsperanto = 9, kULRussian = 10, kULDutch = 11,
	kULPolish = 12, kULChinese = 13, kULKlingon = 14, kULTurkish = 15, kULHaitian = 16, kULEndLanguages = 17,
	kULJapanese = 18, kULKorean = 19, kULArabic = 20, kULAmericanEnglish = 21, kULBritishEnglish = 22,
	kULUniversal = 23, kULUnlockCodeLanguage = 254, kULSynonyms = 255
}

/// <summary>Zeroed native memory.</summary>
public static unsafe class MEMORY
{
	public static void* operator_new(uint size)
	{
		IntPtr p = Marshal.AllocHGlobal((int)size);
		byte* b = (byte*)p;
		for (uint i = 0; i < size; i++)
		{
			b[i] = 0;
		}
		return (void*)p;
	}

	public static void operator_delete(void* p)
	{
		if (p != null)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}
}

internal static unsafe class ULHandle
{
	public static void Set(void* block, object o)
	{
		*(IntPtr*)block = GCHandle.ToIntPtr(GCHandle.Alloc(o));
	}

	public static T Get<T>(void* block) where T : class
	{
		IntPtr h = *(IntPtr*)block;
		return h == IntPtr.Zero ? null : (T)GCHandle.FromIntPtr(h).Target;
	}

	public static void Free(void* block)
	{
		IntPtr h = *(IntPtr*)block;
		if (h != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(h).Free();
			*(IntPtr*)block = IntPtr.Zero;
		}
	}
}

/// <summary>
/// A 24-byte native string: buffer pointer at 0, length at 8, capacity at 12 (in chars). All zero
/// is the empty string. resize and reserve only grow the buffer; they never change the length.
/// </summary>
public unsafe struct ulstring
{
	private static void grow(ulstring* s, int chars)
	{
		int* cap = (int*)((byte*)s + 12);
		if (*cap >= chars)
		{
			return;
		}
		int newCap = Math.Max(chars, *cap * 2 + 8);
		IntPtr buf = *(IntPtr*)s;
		*(IntPtr*)s = buf == IntPtr.Zero ? Marshal.AllocHGlobal(newCap * 2) : Marshal.ReAllocHGlobal(buf, (IntPtr)(newCap * 2));
		*cap = newCap;
	}

	public static void op_assign(ulstring* s)
	{
		*(int*)((byte*)s + 8) = 0;
	}

	public static void resize(ulstring* s, int n)
	{
		grow(s, n);
	}

	public static void reserve(ulstring* s, int n)
	{
		grow(s, n);
	}

	public static void push_back(ulstring* s, char c)
	{
		int len = *(int*)((byte*)s + 8);
		grow(s, len + 1);
		((char*)*(IntPtr*)s)[len] = c;
		*(int*)((byte*)s + 8) = len + 1;
	}

	public static void termNull(ulstring* s)
	{
		int len = *(int*)((byte*)s + 8);
		grow(s, len + 1);
		((char*)*(IntPtr*)s)[len] = '\0';
	}

	public static char* c_str(ulstring* s)
	{
		termNull(s);
		return (char*)*(IntPtr*)s;
	}

	public static void destroy(ulstring* s)
	{
		IntPtr buf = *(IntPtr*)s;
		if (buf != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(buf);
		}
		*(IntPtr*)s = IntPtr.Zero;
		*(long*)((byte*)s + 8) = 0;
	}

	internal static string get(ulstring* s)
	{
		int len = *(int*)((byte*)s + 8);
		return len == 0 ? "" : new string((char*)*(IntPtr*)s, 0, len);
	}

	internal static void set(ulstring* s, string value)
	{
		op_assign(s);
		foreach (char c in value ?? "")
		{
			push_back(s, c);
		}
	}
}

/// <summary>A list of strings of one language (12 bytes: handle at 0, language at 8).</summary>
public unsafe struct ULStringPool
{
	public static ULStringPool* construct(void* mem, ULLanguage lang, uint nStrings)
	{
		ULHandle.Set(mem, new List<string>((int)nStrings));
		*(int*)((byte*)mem + 8) = (int)lang;
		return (ULStringPool*)mem;
	}

	public static ULStringPool* construct(void* mem)
	{
		return construct(mem, ULLanguage.kULNeutralLanguage, 0);
	}

	public static void destroy(ULStringPool* p)
	{
		ULHandle.Free(p);
	}

	public static void clear(ULStringPool* p)
	{
		ULHandle.Get<List<string>>(p).Clear();
	}

	public static void reset(ULStringPool* p, uint nStrings)
	{
		ULHandle.Get<List<string>>(p).Clear();
		ULHandle.Get<List<string>>(p).Capacity = (int)nStrings;
	}

	public static uint getPoolSize(ULStringPool* p)
	{
		return (uint)ULHandle.Get<List<string>>(p).Count;
	}

	public static ULLanguage getLanguage(ULStringPool* p)
	{
		return (ULLanguage)(*(int*)((byte*)p + 8));
	}

	public static void setLanguage(ULStringPool* p, ULLanguage lang)
	{
		*(int*)((byte*)p + 8) = (int)lang;
	}

	public static void getString(ULStringPool* p, uint index, ulstring* result)
	{
		ulstring.set(result, ULHandle.Get<List<string>>(p)[(int)index]);
	}

	internal static void fill(ULStringPool* p, IEnumerable<string> strings)
	{
		ULHandle.Get<List<string>>(p).Clear();
		ULHandle.Get<List<string>>(p).AddRange(strings);
	}
}

/// <summary>
/// Renderer options (148 bytes): max matching terms at 0, max stemmed terms at 4, match mode at 8,
/// then one byte each: word marks 12, term ids 13, regex display 14, TTS 15, expressions 16,
/// stem search term 17.
/// </summary>
public unsafe struct ULRendererOptions
{
	public static ULRendererOptions* construct(void* mem)
	{
		*(uint*)mem = 80;
		*(uint*)((byte*)mem + 4) = 5;
		*((byte*)mem + 16) = 1;
		*((byte*)mem + 17) = 1;
		return (ULRendererOptions*)mem;
	}

	public static void destroy(ULRendererOptions* o)
	{
	}

	public static uint getMaxMatchingTerms(ULRendererOptions* o) { return *(uint*)o; }
	public static void setMaxMatchingTerms(ULRendererOptions* o, uint n) { *(uint*)o = n; }
	public static uint getMaxStemmedTerms(ULRendererOptions* o) { return *(uint*)((byte*)o + 4); }
	public static void setMaxStemmedTerms(ULRendererOptions* o, uint n) { *(uint*)((byte*)o + 4) = n; }
	public static uint getMatchMode(ULRendererOptions* o) { return *(uint*)((byte*)o + 8); }
	public static void setMatchMode(ULRendererOptions* o, uint n) { *(uint*)((byte*)o + 8) = n; }
	public static bool hasAddWordMarks(ULRendererOptions* o) { return *((byte*)o + 12) != 0; }
	public static void setAddWordMarks(ULRendererOptions* o, bool b) { *((byte*)o + 12) = (byte)(b ? 1 : 0); }
	public static bool hasAddTermIDs(ULRendererOptions* o) { return *((byte*)o + 13) != 0; }
	public static void setAddTermIDs(ULRendererOptions* o, bool b) { *((byte*)o + 13) = (byte)(b ? 1 : 0); }
	public static bool hasUseRegexDisplay(ULRendererOptions* o) { return *((byte*)o + 14) != 0; }
	public static void setUseRegexDisplay(ULRendererOptions* o, bool b) { *((byte*)o + 14) = (byte)(b ? 1 : 0); }
	public static bool hasEnableTTS(ULRendererOptions* o) { return *((byte*)o + 15) != 0; }
	public static void setEnableTTS(ULRendererOptions* o, bool b) { *((byte*)o + 15) = (byte)(b ? 1 : 0); }
	public static bool hasShowExpressions(ULRendererOptions* o) { return *((byte*)o + 16) != 0; }
	public static void setShowExpressions(ULRendererOptions* o, bool b) { *((byte*)o + 16) = (byte)(b ? 1 : 0); }
	public static bool hasStemSearchTerm(ULRendererOptions* o) { return *((byte*)o + 17) != 0; }
	public static void setStemSearchTerm(ULRendererOptions* o, bool b) { *((byte*)o + 17) = (byte)(b ? 1 : 0); }
}

/// <summary>
/// Search options (248 bytes): search type at 0, seven strings from 40 to 184 (24 apart), regex
/// flags at 236..240 (POSIX, case sensitive, whole words, ignore accents, in definitions).
/// </summary>
public unsafe struct ULSearchOptions
{
	public static void destroy(ULSearchOptions* o)
	{
		for (int i = 0; i < 7; i++)
		{
			ulstring.destroy((ulstring*)((byte*)o + 40 + 24 * i));
		}
	}
}

/// <summary>Regex flags, one byte each at 0..4 (the layout at 236 in ULSearchOptions).</summary>
public unsafe struct ULDMRegexOptions
{
}

/// <summary>
/// A module type (56 bytes): languages at 0 and 4, product 8, registered byte 12, days used 16,
/// version 20, size 24, module id string at 28.
/// </summary>
public unsafe struct ULModuleType
{
	public const uint Size = 56;

	public static void destroy(ULModuleType* m)
	{
		ulstring.destroy((ulstring*)((byte*)m + 28));
	}
}

/// <summary>
/// A registration record (96 bytes): key string 0, user name 24, ints from 48 to 88 (licence size,
/// serial, platform, languages, major version, product, year, month, day, days used), registered
/// byte at 92.
/// </summary>
public unsafe struct ULRegistrationInfo
{
	public static void destroy(ULRegistrationInfo* r)
	{
		ulstring.destroy((ulstring*)r);
		ulstring.destroy((ulstring*)((byte*)r + 24));
	}
}

/// <summary>A stem record (type 0, strings 4, 28, 52, rank 76, tense 80, person 84, form 88, gender 92).</summary>
public unsafe struct ULStem
{
}
