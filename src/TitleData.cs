/*
 * Fills a title from a server result: when the index key names another title found in the master
 * table, that entry is copied in first, then the base import and "num" overlay it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleData : TitleMaster {

	public int num { get; private set; }

	public override void Import(CommandResult param) {
		int id = titleID;
		if(param.TryGetInt(kIndexKey, out titleID)) {
			if(id != titleID && Work.db_master.title.ContainsKey(titleID)) {
				Work.db_master.title[titleID].CopyTo(this);
			}
		}

		base.Import(param);

		foreach(ComValue val in param) {
			switch(val.Key) {
			case "num":
				num = val.GetInt();
				break;
			}
		}
	}
}
