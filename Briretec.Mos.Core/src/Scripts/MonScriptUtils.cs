/*
 * Builds diff-match-patch patches that turn text1 into text2 and wraps each one in a MonCodePatch.
 */
using System.Linq;
using DiffMatchPatch;

namespace Briretec.Mos.Core.Scripts {
	public static class MonScriptUtils {
		public static MonCodePatch[] GetPathes(string text1, string text2) {
			diff_match_patch diffMatchPatch = new diff_match_patch();
			return diffMatchPatch.patch_make(text1, text2).Select(x=> new MonCodePatch { Patch= x }).ToArray();
		}
	}
}
