/*
 * Loads one language's text resource into a dictionary keyed by upper-case ID and serves lookups
 * from it. Refresh reloads the current language, then updates every registered label. In the file,
 * a bracketed line names an ID, and the lines up to the next bracketed line are joined with CRLF
 * as its text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TextManager
{
	public const string NEWLINE = "\r\n";

	Dictionary<string, TextCoreItem> textList;

	public void Refresh()
	{
		ReadFile(Globals.GetLanguageString());
		Globals.UpdateAllLocalizedText();
	}

	public void ReadFile(string file)
	{
		string[] theLines = null;
		string theLine = string.Empty;

		TextAsset txtData = Resources.Load<TextAsset>("text/" + file);
		theLines = txtData.text.Split(new string[] { NEWLINE }, StringSplitOptions.None);

		int i = 0;
		// end is the last index and the outer loop stops before it, so a header on the final line
		// is never read.
		int end = theLines.GetUpperBound(0);

		textList = new Dictionary<string, TextCoreItem>( ( theLines.Length / 2 ) + 10);

		while ( i < end )
		{
			var tempItem = new TextCoreItem();
			theLine = theLines[i];

			// Strips the first and last characters, e.g. "[Title]" becomes "TITLE"; a line shorter
			// than two characters throws.
			tempItem.ID = theLine.Substring(1, theLine.Length - 2).ToUpper();
			i++;
			theLine = theLines[i];
			
			while ( theLine.StartsWith("[") == false )
			{
				if ( tempItem.text != string.Empty )
				{
					tempItem.text = tempItem.text + NEWLINE;
				}
				tempItem.text = tempItem.text + theLine;

				i++;
				if ( i > end )
				{
					theLine = string.Empty;
					break;
				}
				theLine = theLines[i];
			}
			
			// Trailing CR or LF characters are trimmed from the joined text.
			while ( tempItem.text.EndsWith("\r") || tempItem.text.EndsWith("\n") )
			{
				tempItem.text = tempItem.text.Remove( tempItem.text.Length - 1 );
			}

			// Add throws on a duplicate ID.
			textList.Add(tempItem.ID, tempItem);
		}

	}

	public string GetText(string ID, string requireLastCharacter = "")
	{
		TextCoreItem theItem = null;

		try {
			// A missing ID is caught, logged and yields an empty string.
			theItem = textList[ID.ToUpper()];
		} catch {
			Globals.Log("Missing Text ID: " + ID);
		}

		if ( theItem != null )
		{
			// Each "{" becomes the ^c marker and each "}" is dropped, e.g. "{x}a" becomes "^cxa".
			string tempText = theItem.text.Replace("{", "^c").Replace("}", string.Empty);
			// The suffix is appended only when missing, e.g. "Done" with "." gives "Done.", while
			// "Done." stays as it is.
			if ( requireLastCharacter != string.Empty && !tempText.EndsWith(requireLastCharacter) )
			{
				tempText += requireLastCharacter;
			}
			return tempText;
		}

		return string.Empty;
	}

	public void ReplaceOnAll( string find, string replace )
	{
		foreach( KeyValuePair<string, TextCoreItem> kv in textList )
		{
			TextCoreItem tempItem = kv.Value;
			if ( tempItem != null )
			{
				// Edits the stored items in place; the next ReadFile discards these replacements.
				tempItem.text = tempItem.text.Replace(find, replace);
			}
		}
	}
}

public class TextCoreItem
{
	public string ID = string.Empty;
	public string text = string.Empty;
}
