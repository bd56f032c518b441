// Helper of the service stand-ins (not a plugin itself): the one-line-per-record files they keep
// under the device's storage folder (Engine.dataPath, the player's --data).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

static class DataFile {
	// Full path of a file under the device's storage folder.
	public static string PathOf(string fileName) {
		return Path.Combine(Engine.dataPath, fileName);
	}

	// Keeps a field on its own line and column: backslash, tab and line breaks are escaped.
	public static string Escape(string field) {
		if (field == null) {
			return string.Empty;
		}
		return field.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
	}

	// Appends one line of tab-separated fields.
	public static void Append(string fileName, params string[] fields) {
		string path = PathOf(fileName);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		string[] escaped = new string[fields.Length];
		for (int i = 0; i < fields.Length; i++) {
			escaped[i] = Escape(fields[i]);
		}
		File.AppendAllText(path, string.Join("\t", escaped) + "\n");
	}

	// Number of lines in a file (0 when there is none).
	public static int LineCount(string fileName) {
		string path = PathOf(fileName);
		return File.Exists(path) ? File.ReadAllLines(path).Length : 0;
	}

	// Every line of a file split into its (still escaped) fields.
	public static List<string[]> ReadAll(string fileName) {
		List<string[]> rows = new List<string[]>();
		string path = PathOf(fileName);
		if (File.Exists(path)) {
			foreach (string line in File.ReadAllLines(path)) {
				if (line.Length > 0) {
					rows.Add(line.Split('\t'));
				}
			}
		}
		return rows;
	}

	// Replaces a file with the given rows of (already escaped) fields.
	public static void WriteAll(string fileName, List<string[]> rows) {
		string path = PathOf(fileName);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		List<string> lines = new List<string>();
		foreach (string[] row in rows) {
			lines.Add(string.Join("\t", row));
		}
		File.WriteAllLines(path, lines);
	}
}
