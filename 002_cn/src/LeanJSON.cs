/*
 * Small JSON reader that keeps one object level as string pairs. The constructor takes the text
 * between the first '{' and the last '}', splits it on top-level commas while tracking quotes,
 * escapes and nesting, then splits each piece at its first colon and strips surrounding quotes.
 * Nested objects and arrays stay as raw text; Object and Array parse them on demand. The typed
 * getters run the standard Parse methods on the stored string, so a missing key or malformed value
 * throws.
 */
using System.Text;
using System.Globalization;
using System.Collections.Generic;


public class LeanJSON : Dictionary<string, string>
{
	static char begJson = "{"[0];
	static char endJson = "}"[0];
	static char begArr = "["[0];
	static char endArr = "]"[0];

	static char quoteDouble = "\""[0];
	static char quoteSingle = "'"[0];
	static char colon = ":"[0];
	static char comma = ","[0];
	static char escape = "\\"[0];

	public LeanJSON (string str)
	{
		int ind=str.IndexOf(begJson);
		int lastind = str.LastIndexOf(endJson);
		str=str.Substring(ind+1, lastind-ind-1);
		bool inQuote=false;
		bool inQuoteVal=false;
		// Decremented once per character. A backslash sets it to 2, which drops to 1 by the next
		// character, so that character fails the inEscaped > 0 test and is skipped.
		int inEscaped=-1;
		// Depth of braces and brackets seen outside quoted values. Commas split only at depth 0,
		// so in {"a":{"b":1,"c":2}} the inner comma does not split and "a" keeps the whole inner
		// object.
		int inBracket=0;
		int start=0;
		int len = str.Length-1;
		List <string> kvs=new List <string> ();
		for (int i=0; i<=len; i++)
		{
			if (inEscaped>0)
			{

			} else
			{
				if (inBracket==0)
				{
					if (inQuoteVal)
					{
						if (str[i]==escape)
						{
							inEscaped=2;
						} else if (inQuote)
						{
							if (str[i]==quoteDouble)
							{
								inQuoteVal=false;

							}
						} else
						{
							if (str[i]==quoteSingle)
							{
								inQuoteVal=false;
							}
						}

					} else
					{
						if (str[i]==comma)
						{
							string carVal=str.Substring (start, i-start);
							kvs.Add (carVal);
							start=i+1;
						} else if (str[i]==escape)
						{
							inEscaped=2;
						}
						else
						{
							if (inEscaped<=0) {
								if (str[i]==quoteDouble)
								{
									inQuote=true;
									inQuoteVal=true;


								} else if (str[i]==quoteSingle)
								{
									inQuote=false;
									inQuoteVal=true;

								}
							}
						}
					}




				}
				if (i==len)
				{
					// When the loop reaches the last character, the remaining piece is added with
					// every backslash removed from it.
					string lastVal=str.Substring (start, i-start+1);
					lastVal=lastVal.Replace ("\\", string.Empty);
					kvs.Add (lastVal);
				}
				if (inQuoteVal==false)
				{
					if (str[i]==begJson)
					{
						inBracket++;

					} if (str[i]==endJson)
					{
						inBracket--;
					} else if (str[i]==begArr)
					{
						inBracket++;
					} else if (str[i]==endArr)
					{
						inBracket--;
					}
				}
			}
			if (inEscaped>=0)
			{
				inEscaped--;
			}
		}
		for (int i=0; i<kvs.Count; i++)
		{
			// Pieces shorter than two characters are skipped. This drops the empty piece that a
			// trailing comma produces, as in "a":1, where the second piece is empty.
			if (kvs[i].Length>1)
			{
				// The split is at the first colon only, so a value that contains colons, such as a
				// URL, stays whole.
				int colonAt=kvs[i].IndexOf(colon);
				string[] kv=new string[]{kvs[i].Substring(0, colonAt), kvs[i].Substring(colonAt+1)};
				for (int j=0; j<kv.Length; j++)
				{
					kv[j]=kv[j].Trim();
					// A quoted part is cut between its first character and its last matching
					// quote. Unquoted parts such as numbers, true or nested text are only trimmed.
					if (kv[j][0]==quoteDouble)
					{
						lastind=kv[j].LastIndexOf(quoteDouble);
						kv[j]=kv[j].Substring(1, lastind-1);
					} else if (kv[j][0]==quoteSingle)
					{
						lastind=kv[j].LastIndexOf(quoteSingle);
						kv[j]=kv[j].Substring(1, lastind-1);
					}
				}
				// When a key repeats, the later value overwrites the earlier one.
				this[kv[0]]=kv[1];
			}
		}
	}
	public override string ToString ()
	{
		return DictToString(this, null);
	}
	public static string DictToString<T, V> (IEnumerable< KeyValuePair<T, V>> items, string format)
	{

		// The default format prints each pair as 'key'='value' followed by a separator, so {a:1}
		// becomes {'a'='1', }.
		format = string.IsNullOrEmpty(format)?"'{0}'='{1}', ":format;
		StringBuilder sb = new StringBuilder();
		sb.Append("{");
		foreach (KeyValuePair< T, V> item in items)
		{
			sb.AppendFormat(format, item.Key, item.Value);
		}
		sb.Append("}");
		return sb.ToString();
	}

	/// <summary>
	/// Parses the raw text stored under key as its own object. An absent key throws from the
	/// indexer.
	/// </summary>
	public LeanJSON Object (string key)
	{
		return new LeanJSON (this [key]);
	}

	/// <summary>
	/// Walks the text between the first '[' and the last ']' the same way the constructor does,
	/// except that only braces change the depth. Each piece longer than two characters is parsed as
	/// an object, and shorter pieces leave a null slot. The result therefore has one slot per
	/// top-level piece.
	/// </summary>
	public LeanJSON[] Array (string key)
	{
		string carVal = this [key];
		int ind=carVal.IndexOf(begArr);
		int lastind = carVal.LastIndexOf(endArr);
		carVal=carVal.Substring(ind+1, lastind-ind-1);
		bool inQuote=false;
		bool inQuoteVal=false;
		int inEscaped=-1;
		int inBracket=0;
		int start=0;
		int len = carVal.Length-1;
		List <string> kvs=new List <string> ();
		for (int i=0; i<=len; i++)
		{
			if (inEscaped>0)
			{

			} else
			{
				if (inBracket==0)
				{
					if (inQuoteVal)
					{
						if (carVal[i]==escape)
						{
							inEscaped=2;
						} else if (inQuote)
						{
							if (carVal[i]==quoteDouble)
							{
								inQuoteVal=false;

							}
						} else
						{
							if (carVal[i]==quoteSingle)
							{
								inQuoteVal=false;
							}
						}

					} else
					{
						if (carVal[i]==comma)
						{
							string val=carVal.Substring (start, i-start);
							kvs.Add (val);
							start=i+1;
						} else if (carVal[i]==escape)
						{
							inEscaped=2;
						}
						else {
							if (inEscaped<=0) {
								if (carVal[i]==quoteDouble)
								{
									inQuote=true;
									inQuoteVal=true;
								} else if (carVal[i]==quoteSingle)
								{
									inQuote=false;
									inQuoteVal=true;
								}
							}
						}
					}




				}
				if (i==len)
				{
					string val=carVal.Substring (start, i-start+1);
					val=val.Replace ("\\", string.Empty);
					kvs.Add (val);
				}
				if (inQuoteVal==false)
				{
					if (carVal[i]==begJson)
					{
						inBracket++;

					} else if (carVal[i]==endJson)
					{
						inBracket--;
					}
				}
			}
			if (inEscaped>=0)
			{
				inEscaped--;
			}
		}
		LeanJSON[] objects=new LeanJSON[kvs.Count];
		for (int i=0; i<objects.Length; i++)
		{
			if (kvs[i].Length>2)
			{
				objects[i]=new LeanJSON(kvs[i]);
			}
		}
		return objects;
	}
	public string String (string key)
	{
		return this [key];
	}
	public double Double (string key)
	{
		// JSON numbers always use a point, whatever the device's culture.
		return double.Parse(this [key], CultureInfo.InvariantCulture);
	}
	public float Float (string key)
	{
		return float.Parse (this [key], CultureInfo.InvariantCulture);
	}
	public int Int (string key)
	{
		return int.Parse (this [key]);
	}
	public bool Boolean (string key)
	{
		return bool.Parse (this [key]);
	}
	public bool Bool (string key)
	{
		return bool.Parse (this [key]);
	}
}
