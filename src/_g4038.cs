using System;
using System.Collections.Generic;

internal sealed class _g4038 : _g2552 {
	public _g4038(string name, string scopeName, TypeOrNamespaceType kind, bool flag, string text, bool trackFlag, IReadOnlyList<string> items) : base(name, scopeName, kind, items) {
		_g4042 = flag;
		_g4043 = text;
		Copyright_LorriVik_g4041 = trackFlag;
	}
	public void _g4045(string text) {
		if (text.Length > 0 && _g4043.Length == 0) {
			_g4043 = text;
		}
	}
	public void Copyright_LorriVik_g4046(string code, bool option, int start, int end, bool flag, CodeOrigin origin, bool isSafe, bool extraFlag) {
		AddMethod(code, option, start, end, flag, origin, isSafe, extraFlag);

		if (!isSafe) {
			_g4044 = true;
		}
	}
	public void _g4047(string code, bool option, CodeOrigin origin, bool isSafe) {
		AddProperty(code, option, origin, isSafe);

		if (!isSafe) {
			_g4044 = true;
		}
	}
	public void _g4048(string code, bool option, CodeOrigin origin, bool isSafe) {
		AddField(code, option, origin, isSafe);

		if (!isSafe) {
			_g4044 = true;
		}
	}
	public void _g4049(string name, bool isUsage, bool isSafe, bool record, bool markFlag) {
		if (isUsage && !isSafe) {
			_g4044 = true;
		}

		if (markFlag) {
			flagSeen = true;
		}

		if (record && !recordedNames.Contains(name)) {
			recordedNames.Add(name);
		}
	}
	public void _g4050(bool isUsage, bool isSafe) {
		if (isUsage && !isSafe) {
			_g4044 = true;
		}
	}
	public bool Copyright_LorriVik_g4051 {
		get {
			return Copyright_LorriVik_g4041 && flagSeen;
		}
	}
	public bool _g4052(string name) {
		return recordedNames.Contains(name);
	}
	private bool flagSeen;
	public bool Copyright_LorriVik_g4041 {
		get;
	}
	public bool _g4042 {
		get;
	}

	public string _g4043 {
		get;
		private set;
	}

	private readonly HashSet<string> recordedNames = new HashSet<string>();

	public bool _g4044 {
		get;
		private set;
	}
}
