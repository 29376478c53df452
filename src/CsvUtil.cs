using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Master tables shipped as CSV text in Resources: the first line names the columns (the master's
/// JSON keys), every following non-empty line is one record. Cells stay text; the JSON layer converts
/// them when the records are built.
/// </summary>
public static class CsvUtil
{
	/// <summary>
	/// The rows of Resources/&lt;path&gt; (path without extension), in file order, each a Hashtable
	/// {column → cell text}. An empty unquoted cell is left out of its row, so optional fields keep
	/// their defaults. A missing resource is logged as an error and gives an empty array.
	/// </summary>
	public static Hashtable[] LoadFromResource(string path)
	{
		var asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("[CsvUtil] resource not found: " + path);
			return new Hashtable[0];
		}
		return Parse(asset.text);
	}

	/// <summary>
	/// The rows of CSV text (see LoadFromResource). Quoted cells may hold commas, quotes ("") and line
	/// breaks.
	/// </summary>
	public static Hashtable[] Parse(string text)
	{
		List<List<Cell>> lines = ReadLines(text ?? string.Empty);
		var rows = new List<Hashtable>();
		if (lines.Count == 0)
		{
			return rows.ToArray();
		}
		var header = new List<string>();
		foreach (Cell c in lines[0])
		{
			header.Add(c.Text.Trim());
		}
		for (int i = 1; i < lines.Count; i++)
		{
			var row = new Hashtable();
			List<Cell> cells = lines[i];
			for (int j = 0; j < cells.Count && j < header.Count; j++)
			{
				if (header[j].Length == 0 || (!cells[j].Quoted && cells[j].Text.Trim().Length == 0))
				{
					continue;
				}
				row[header[j]] = cells[j].Quoted ? cells[j].Text : cells[j].Text.Trim();
			}
			if (cells.Count > header.Count)
			{
				Debug.LogWarning("[CsvUtil] line " + (i + 1) + " has " + cells.Count + " cells for " + header.Count
					+ " columns; the extra ones are ignored");
			}
			rows.Add(row);
		}
		return rows.ToArray();
	}

	struct Cell
	{
		public string Text;
		public bool Quoted;
	}

	/// <summary>
	/// The lines of the text split into cells; lines whose cells are all blank are dropped.
	/// </summary>
	static List<List<Cell>> ReadLines(string text)
	{
		var lines = new List<List<Cell>>();
		var line = new List<Cell>();
		var cell = new StringBuilder();
		bool quoted = false;
		bool inQuotes = false;
		int pos = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
		while (pos <= text.Length)
		{
			char c = pos < text.Length ? text[pos] : '\n';
			pos++;
			if (inQuotes)
			{
				if (c == '"' && pos < text.Length && text[pos] == '"')
				{
					cell.Append('"');
					pos++;
				}
				else if (c == '"')
				{
					inQuotes = false;
				}
				else
				{
					cell.Append(c);
				}
				continue;
			}
			if (c == '"' && cell.ToString().Trim().Length == 0)
			{
				cell.Length = 0;
				inQuotes = true;
				quoted = true;
			}
			else if (c == ',')
			{
				line.Add(new Cell { Text = cell.ToString(), Quoted = quoted });
				cell.Length = 0;
				quoted = false;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && pos < text.Length && text[pos] == '\n')
				{
					pos++;
				}
				line.Add(new Cell { Text = cell.ToString(), Quoted = quoted });
				cell.Length = 0;
				quoted = false;
				if (line.Exists(x => x.Quoted || x.Text.Trim().Length > 0))
				{
					lines.Add(line);
				}
				line = new List<Cell>();
			}
			else
			{
				cell.Append(c);
			}
		}
		if (inQuotes)
		{
			Debug.LogWarning("[CsvUtil] a quoted cell is not closed at the end of the text");
			line.Add(new Cell { Text = cell.ToString().TrimEnd('\n'), Quoted = true });
			lines.Add(line);
		}
		return lines;
	}
}
