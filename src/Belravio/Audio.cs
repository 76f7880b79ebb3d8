/*
 * The integer value of each member indexes the matching AudioConfig AudioList in AudioManager, so
 * member order must match the list order.
 */
using UnityEngine;
using Belravio;

namespace Belravio.Audio {
		public enum BGM {
			bgm_1,
		}
		
		public enum SE {
			cracker,
			fanfare1,
			fanfare2,
			fanfare2_2,
			fanfare2_3,
			fanfare3,
			fanfare_double,
			fanfare_double_quiet,
			fanfare_single,
			se_game_boost,
			se_game_boostend,
			se_game_boostget,
			se_game_godra,
			se_game_gotskin,
			se_game_jump_0,
			se_game_jump_1,
			se_game_jump_2,
			se_game_jump_3,
			se_game_jump_4,
			se_game_jump_5,
			se_game_jump_6,
			se_game_jump_7,
			se_game_landing,
			se_game_selectbutton,
			se_game_wall,
		}
}
