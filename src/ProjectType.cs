/*
 * Records declaration facts for one type as it is scanned: whether it is partial or static, its
 * access modifier, whether any shared member was added or marked without the isSafe flag, and a
 * set of member names. Each AddShared method forwards to the matching Add method of DeclaredType
 * before updating HasAccessibleSharedMembers. HasExtensionMethods and HasNewModifier read back
 * what RecordMemberModifiers stored.
 */
using System;
using System.Collections.Generic;

internal sealed class ProjectType : DeclaredType {
	public ProjectType(string name, string scopeName, TypeOrNamespaceType kind, bool flag, string text, bool trackFlag, IReadOnlyList<string> items) : base(name, scopeName, kind, items) {
		IsPartial = flag;
		AccessModifier = text;
		IsStatic = trackFlag;
	}
	/// <summary>
	/// The first non-empty modifier wins: "" then "public" then "private" leaves "public", and an
	/// empty argument never clears a stored value.
	/// </summary>
	public void MergeAccessModifier(string text) {
		if (text.Length > 0 && AccessModifier.Length == 0) {
			AccessModifier = text;
		}
	}
	public void AddSharedMethod(string code, bool option, int start, int end, bool flag, CodeOrigin origin, bool isSafe, bool extraFlag) {
		AddMethod(code, option, start, end, flag, origin, isSafe, extraFlag);

		// The flag only ever turns true and is never reset, so a single member added without
		// isSafe marks the whole type.
		if (!isSafe) {
			HasAccessibleSharedMembers = true;
		}
	}
	public void AddSharedProperty(string code, bool option, CodeOrigin origin, bool isSafe) {
		AddProperty(code, option, origin, isSafe);

		if (!isSafe) {
			HasAccessibleSharedMembers = true;
		}
	}
	public void AddSharedField(string code, bool option, CodeOrigin origin, bool isSafe) {
		AddField(code, option, origin, isSafe);

		if (!isSafe) {
			HasAccessibleSharedMembers = true;
		}
	}
	public void RecordMemberModifiers(string name, bool isUsage, bool isSafe, bool record, bool markFlag) {
		if (isUsage && !isSafe) {
			HasAccessibleSharedMembers = true;
		}

		if (markFlag) {
			flagSeen = true;
		}

		// Names are kept only when record is true; HasNewModifier later answers from this set.
		if (record && !recordedNames.Contains(name)) {
			recordedNames.Add(name);
		}
	}
	public void RecordFieldModifiers(bool isUsage, bool isSafe) {
		if (isUsage && !isSafe) {
			HasAccessibleSharedMembers = true;
		}
	}
	/// <summary>
	/// True only for a static type on which RecordMemberModifiers was called with markFlag at least
	/// once, in any order.
	/// </summary>
	public bool HasExtensionMethods {
		get {
			return IsStatic && flagSeen;
		}
	}
	public bool HasNewModifier(string name) {
		return recordedNames.Contains(name);
	}
	private bool flagSeen;
	public bool IsStatic {
		get;
	}
	public bool IsPartial {
		get;
	}

	public string AccessModifier {
		get;
		private set;
	}

	private readonly HashSet<string> recordedNames = new HashSet<string>();

	public bool HasAccessibleSharedMembers {
		get;
		private set;
	}
}
