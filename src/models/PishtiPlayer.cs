/*
 * Plain data holder for one player, with public fields and no behavior.
 */
using UnityEngine;

namespace models{
	public class PishtiPlayer{
		public int GamerNo;
		public int ID;
		public int Avatar;
		public int System;
		public string UserId;
	}
}
