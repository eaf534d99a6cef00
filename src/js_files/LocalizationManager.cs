/*
 * Supplies the character set for the current language and steps through it one character at a
 * time, wrapping at both ends.
 */
using System;
using UnityEngine;

public class LocalizationManager : Singleton<LocalizationManager>
{
	public enum Language
	{
		English,
		Finnish,
	}

	public static readonly string[] alphabets = new string[]
	{
		"ABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz0123456789,.;:-_'*!#¤%&/()=?+",
		"ABCDEFGHIJKLMNOPQRSTUVWXYZÅÄÖ abcdefghijklmnopqrstuvwxyzåäö0123456789,.;:-_'*!#¤%&/()=?+",
	};

	public string GetAlphabet()
	{
		// The Language value indexes alphabets, so the enum order and the array order must match.
		return alphabets[(int)CurrentLanguage];
	}

	public char GetPreviousLetter(char letter)
	{
		// Steps to the following character and wraps from last to first; a character not in the
		// set gives -1, which yields the first character.
		int currentIndex = GetAlphabet().IndexOf(letter);
		if (currentIndex == GetAlphabet().Length - 1)
			return GetAlphabet()[0];
		else
			return GetAlphabet()[currentIndex + 1];
	}

	public char GetNextLetter(char letter)
	{
		int currentIndex = GetAlphabet().IndexOf(letter);
		// Steps to the preceding character and wraps from the first to the last.
		if (currentIndex == 0)
			return GetAlphabet()[GetAlphabet().Length - 1];
		else
			return GetAlphabet()[currentIndex - 1];
	}

	public Language CurrentLanguage;
}
