/*
 * Compiles the enabled, non-comment lines of TSKCommon.srcList into a text assembly listing and
 * then a byte image. compile copies those lines, builds a tree and runs checkBasicRule's three
 * tree walks, which fill funcList and labelTable, find the callback and add localized messages to
 * errorList. It then expands comma-packed parameters into compute lines, renumbers the lines and
 * rebuilds the tree. Only while errorList stays empty does MakeASMList fill asmList and makeBinary
 * turn it into binList in two passes. PlatformVersion "1.0" switches many operand widths and byte
 * layouts throughout.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine ;

public class TSKCompiler{
	public enum ERROR{
		NOT_AVAILABLE
	};
	
	public enum ErrorMessage{
		Err_not_def_param,
		Err_no_subline,
		Err_no_begin,
		Err_must_within_block,
		Err_main_duplicate,
		Err_main_within_block,
		Err_callback_duplicate,
		Err_callback_within_block,
		Err_function_duplicate,
		Err_function_within_block,
		Err_no_block_command,
		Err_start_end_pair,
		Err_must_be_in_block,
		Err_main_return,
		Err_label_duplicate,
		Err_recursion,
		Err_no_loop,
		Err_need_subline,
		Err_subline_only_label,
		Err_wrong_usage_else,
		Err_label_not_found,
		Err_func_not_found,
		Err_callback_unable_command,
		Err_callback_unable_device,
		Err_main_not_found,
		Err_not_support_command,
		Err_not_support_operator,
		Err_not_support_device,
		Err_id_addr_na,
		Err_addr_na,
		Err_unknown
	}
	
	/// <summary>
	/// Assembly listing, one instruction per string with space-separated tokens; makeBinary splits
	/// each entry on spaces, so no token may itself contain a space.
	/// </summary>
	public static List<string> asmList = new List<string>();
	/// <summary>
	/// Encoded program bytes written by makeBinary from asmList; makeBinary clears it before
	/// writing.
	/// </summary>
	public static List<byte> binList = new List<byte>();
	/// <summary>
	/// Entries have the form "line::text" as built by addError; compile checks the count after each
	/// stage and stops before assembly or encoding while it is non-empty.
	/// </summary>
	public static List<string> errorList = new List<string>();
	/// <summary>
	/// Names of main, callback and each FUNCTION registered by the first checking walk; the second
	/// walk rejects calls to names not found here.
	/// </summary>
	private static List<string> funcList = new List<string>();
	/// <summary>
	/// Maps each function name, or the main/callback command string, to the labels declared inside
	/// it, so a label name only has to be unique within its own function.
	/// </summary>
	private static Dictionary<string, List<string>> labelTable = new Dictionary<string,List<string>>();
	/// <summary>
	/// CALLBACK node recorded by the second walk, or null when there is none; the third walk runs
	/// over this subtree only.
	/// </summary>
	private static TreeNode callbackTree ;
	/// <summary>
	/// -1 when the program has no callback; otherwise starts at 1 and accumulates the encoded size
	/// of the callback body in CheckBasicRule3.
	/// </summary>
	public static int callbackSize ;
	/// <summary>
	/// Counts param_src operands inside the callback that read a Dynamixel-category or custom
	/// device.
	/// </summary>
	private static int callbackReadCount ;
	/// <summary>
	/// Number of distinct entries that makeBinary's first pass collects into its deviceList.
	/// </summary>
	public static int variableSize ;
	
	public static void compile(){
		TSKCommon.UpdateLineNumber(false);
		// Working list: the packed-parameter expansion below inserts into it and renumbers it.
		List<Element> _srcList = new List<Element>();
		errorList.Clear();
		
		// Disabled lines and comments are dropped before the tree is built, so they take no part
		// in the checks, the labels or the renumbering.
		for(int i = 0 ; i < TSKCommon.srcList.Count ; i++){
			if(TSKCommon.srcList[i].lineState == TSKCommand.LINESTATE.ENABLE
			&& TSKCommon.srcList[i].command != TSKCommand.COMMAND.COMMENT){
				_srcList.Add((Element)Util.DeepCopy(TSKCommon.srcList[i]));
			}
		}
		
		// The checking walks and MakeASMList rely on the parent, child, sibling and level
		// relations of this tree.
		TreeNode srcTree = TSKCommon.makeSrcTree(_srcList);

		// Fills errorList, funcList, labelTable, callbackSize and callbackReadCount; any error it
		// adds skips the expansion below and both later stages.
		checkBasicRule(srcTree);

		if(errorList.Count == 0){
			int packed = 0;		//each packed parameter is computed into a variable of its own: ____smarttemp1, then 3, 4...
			// Lines are visited from last to first, so lines inserted after index i are never
			// visited again. When lines are inserted at or before i, i is advanced by the same
			// count so that _srcList[i] still refers to the element whose parameter is being
			// rewritten.
			for(int i = _srcList.Count-1 ; i >= 0 ; i--){
				for(int j = _srcList[i].paramList.Count-1 ; j >= 0 ; j--){
					string param = _srcList[i].paramList[j];
					// A comma marks a packed parameter: the pieces in its third colon field,
					// picked by index 0 to 3 through UIString.TryParseParam, are combined into one
					// 32-bit value at run time.
					if(param.Contains(",")){
						string[] value = Tool.SplitComma(Tool.SplitColon(param)[2]);
						long tempLong; 
						long tempInt; 
						long tempShort; 
						long tempByte;
						string strLong, strInt, strShort, strByte; 
						// A piece becomes a dec_num operand when TryParseParam accepts it and a
						// var operand otherwise; the out string is the operand text placed in the
						// generated lines.
						string type1 = UIString.TryParseParam(value, 3, out tempLong, out strLong)?"dec_num":"var"; 
						string type2 = UIString.TryParseParam(value, 2, out tempInt, out strInt)?"dec_num":"var"; 
						string type3 = UIString.TryParseParam(value, 1, out tempShort, out strShort)?"dec_num":"var"; 
						string type4 = UIString.TryParseParam(value, 0, out tempByte, out strByte)?"dec_num":"var";
						Element e = _srcList[i];
						
						if(UnityEngine.Application.isEditor){
							UnityEngine.Debug.LogWarning(e.realLineNumber + ":" + e.command + "|" + param);
						}
						// ____smarttemp2 is the scratch variable of every sequence, so the names
						// skip it: the first packed parameter gets ____smarttemp1; on the second,
						// packed++ returns 1 and leaves packed at 2, giving ____smarttemp3; the
						// third gives ____smarttemp4.
						string temp = packed++ == 0 ? "____smarttemp1" : "____smarttemp" + (packed + 1);
						List<Element> templist = new List<Element>();
						// The six compute lines build temp = piece3*16777216 | piece2*65536 |
						// piece1*256 | piece0, with ____smarttemp2 holding each shifted piece. For
						// pieces 1, 2, 3, 4 at indices 3, 2, 1, 0 this gives 16777216 + 131072 +
						// 768 + 4 = 16909060.
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:{2} param_src:{0}:{1} aop:* param_src:dec_num:16777216", type1 , strLong, temp)));
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:____smarttemp2 param_src:{0}:{1} aop:* param_src:dec_num:65536", type2 , strInt)));
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:{0} param_src:var:{0} aop:| param_src:var:____smarttemp2", temp)));
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:____smarttemp2 param_src:{0}:{1} aop:* param_src:dec_num:256", type3 , strShort)));
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:{0} param_src:var:{0} aop:| param_src:var:____smarttemp2", temp)));
						templist.Add(new Element(e.realLineNumber, string.Format("o compute param_dest:var:{2} param_src:var:{2} aop:| param_src:{0}:{1}", type4 , strByte, temp)));
						
						switch(e.command){
						// For these commands the sequence goes directly before the line, and the
						// parameter becomes a var operand on the temporary while keeping its first
						// colon field.
						case TSKCommand.COMMAND.COMPUTE:
						case TSKCommand.COMMAND.LOAD:
						case TSKCommand.COMMAND.WAIT:
							_srcList.InsertRange(i,templist);
							i += templist.Count;
							e.paramList[j] = string.Format("{0}:var:{1}",Tool.SplitColon(e.paramList[j])[0], temp);
							break;
						// For these commands the value is also needed when the condition is tested
						// again after the body runs, so the sequence goes at the end of the body
						// as well as before the statement.
						case TSKCommand.COMMAND.IF:
						case TSKCommand.COMMAND.ELSEIF:
						case TSKCommand.COMMAND.WHILE:
						case TSKCommand.COMMAND.FOR:
							int ii = i+1;
							// With no following line, nothing is inserted and the parameter is
							// left as it was.
							if(_srcList.Count <= ii) break;
							// With an explicit block, the matching END is found by counting
							// BEGIN/END depth from the BEGIN. The sequence is inserted just before
							// that END, so it runs at the end of every pass through the body.
							if(_srcList[ii].command == TSKCommand.COMMAND.BEGIN){
								for(int k = ii, depth = 0 ; k < _srcList.Count ; k++){
									if(_srcList[k].command == TSKCommand.COMMAND.BEGIN) depth++;
									if(_srcList[k].command == TSKCommand.COMMAND.END && --depth == 0){
										_srcList.InsertRange(k,templist);
										break;
									}
								}
							}
							else{
								// A single-line body is wrapped into a block. end and the sequence
								// are inserted at i+2 first and begin at i+1 afterwards, so the
								// earlier index stays valid. The result is: the line itself,
								// begin, body line, sequence, end.
								int k = i+2;
								if(_srcList.Count < k) break;
								_srcList.Insert(k,new Element("o end"));
								_srcList.InsertRange(k,templist);
								_srcList.Insert(ii,new Element("o begin"));
							}
							int head = i;
							// For ELSEIF, walks back to the IF that starts the chain, skipping
							// nested blocks: END raises depth and BEGIN lowers it, and only an IF
							// met at depth 0 stops the walk. MakeASMList emits every ELSEIF
							// condition at its IF, so the value must be ready before the IF. For
							// the other commands, head stays at i.
							for(int depth = 0; e.command == TSKCommand.COMMAND.ELSEIF && (depth > 0 || _srcList[head].command != TSKCommand.COMMAND.IF); head--){
								if(_srcList[head].command == TSKCommand.COMMAND.END) depth++;
								if(_srcList[head].command == TSKCommand.COMMAND.BEGIN) depth--;
							}
							// This copy lies at or before i, so i is shifted by the same count to
							// keep pointing at e.
							_srcList.InsertRange(head,templist);
							i += templist.Count;
							e.paramList[j] = string.Format("{0}:var:{1}",Tool.SplitColon(e.paramList[j])[0], temp);
							break;
						}
					}
				}
			}
			for(int i = 0 ; i < _srcList.Count ; i++){
				_srcList[i].realLineNumber = i + 1;
			}
			// Rebuilt so that the tree contains the inserted lines and their new numbers.
			srcTree = TSKCommon.makeSrcTree(_srcList);
		}
		
		if(errorList.Count > 0) return;
		
		makeASMList(srcTree);

		if(errorList.Count > 0) return;
		
		makeBinary();
	}
	/// <summary>
	/// Negative line numbers are recorded as 0. The text is looked up in Localization with the enum
	/// member name as key, and is also logged as a Unity warning.
	/// </summary>
	static void addError(int lineNum,ErrorMessage rid){
		if(lineNum < 0)lineNum=0;
		string message = Localization.Instance.Get(rid.ToString()) ;
		errorList.Add(lineNum+"::"+message);
		Debug.LogWarning(message);
	}
	/// <summary>
	/// Encoded byte length of one operand on platforms other than 1.0, called only by the callback
	/// size walk. The values equal the sizes that makeBinary's first pass counts for the assembly
	/// form toASMParam produces from the same operand.
	/// </summary>
	private static int getParamLength(string param){
		string[] value = param.Split(':');

		if(value[0] == "param_dest" || value[0] == "param_src"){
			// Controller and module categories become a dev_cc operand of 4 bytes.
			if(TSKCommon.IsControllerCategory(value[1]) || TSKCommon.IsModuleCategory(value[1])){
				return 4;
			}
			else if(value[1] == "cm_custom"){
				// A numeric address gives dev_cc (4 bytes); a variable address gives dev_cv (3
				// bytes).
				return TSKCommon.isNumber(value[3]) ? 4 : 3;
			}
			else if(value[1] == "custom" || value[1] == "rcustom" || value[1] == "pcustom"){
				// value[3] is the id and value[4] the address. A numeric address gives dev_cc or
				// dev_vc (4 bytes each); a variable address gives dev_cv or dev_vv (3 bytes each).
				if(TSKCommon.isNumber(value[3]) && TSKCommon.isNumber(value[4])){
					return 4;
				}
				else if(!TSKCommon.isNumber(value[3]) &&  TSKCommon.isNumber(value[4])){
					return 4;
				}
				else if(TSKCommon.isNumber(value[3]) && !TSKCommon.isNumber(value[4])){
					return 3;
				}
				else if(!TSKCommon.isNumber(value[3]) && !TSKCommon.isNumber(value[4])){
					return 3;
				}
			}
			else if(value[1] == "var"){
				// A variable is a tag byte plus a one-byte index.
				return 2;
			}else{
				// Every other category is a constant: a tag byte plus 4 value bytes.
				return 5;
			}
		}
		else if(value[0] == "param_var"){
			return 2;
		}
		else if(value[0] == "aop" || value[0] == "lop" || value[0] == "rop"){
			// An operator is encoded as a single byte.
			return 1;
		}
		
		return 1;
	}
	
	/// <summary>
	/// The walks must run in this order. The first fills funcList and labelTable, which the second
	/// needs in order to resolve jumps and calls to names declared anywhere, and the second sets
	/// callbackTree for the third.
	/// </summary>
	private static void checkBasicRule(TreeNode srcTree){
		//root does not have any child
		if(!srcTree.getRoot().hasChild()){addError(0 ,ErrorMessage.Err_main_not_found);return;}
		
		//Walk tree 1 time
		//Check possible compile error and gather some informations
		funcList.Clear();
		labelTable.Clear();
		srcTree.getRoot().walkTree(new CheckBasicRule1());
		
		//main function does not exist
		if(!funcList.Contains(TSKCommand.getCommandString(TSKCommand.COMMAND.MAIN))){
			addError(0 ,ErrorMessage.Err_main_not_found);
		}
		
		//Walk tree 2 time
		//Do some checkings too
		callbackTree = null;
		srcTree.getRoot().walkTree(new CheckBasicRule2());
		
		//Walk tree 3 time
		//Check (callback function)
		callbackSize = -1;
		callbackReadCount = 0;
		if(callbackTree != null){
			// Callbacks are reported as unsupported on CM-100, but their size is still computed.
			if(TSKCommon.Platform == "CM-100"){
				addError(callbackTree.getElement().virtualLineNumber ,ErrorMessage.Err_not_support_command);
			}
			callbackSize = 1;
			callbackTree.walkTree(new CheckBasicRule3());
		}
	}
	
	/// <summary>
	/// Returns the name of the function that encloses node: the command string for MAIN or
	/// CALLBACK, otherwise the second colon field of the top element's first parameter. Labels use
	/// this name as a per-function scope.
	/// </summary>
	private static string getFunctionName(TreeNode node){
		Element e = node.getTop().getElement() ;
		if(e.command == TSKCommand.COMMAND.MAIN || e.command == TSKCommand.COMMAND.CALLBACK){
			return TSKCommand.getCommandString(e.command);
		}
		else{
			return e.paramList[0].Split(':')[1];
		}
	}
	
	/// <summary>
	/// Converts a condition stored as groups of four parameters (left operand, comparison, right
	/// operand, joining rop) into one assembly line per group. The first line starts with "if " or
	/// "elseif " and later lines with "contif ". Example: a &gt; 1 &amp;&amp; b &lt; 2 then gives
	/// "if var a &gt; const 1 &amp;&amp;" and "contif var b &lt; const 2 then".
	/// </summary>
	private static string[] toASMCondition(TreeNode node){
		List<string> list = new List<string>();
		string buf = string.Empty;
		if(node.getElement().command == TSKCommand.COMMAND.IF 
		|| node.getElement().command == TSKCommand.COMMAND.WHILE
		|| node.getElement().command == TSKCommand.COMMAND.WAIT){
			buf = "if ";
		}
		else if(node.getElement().command == TSKCommand.COMMAND.ELSEIF){
			buf = "elseif ";
		}
		// i advances with each of the four toASMParam calls and once more in the for header, so
		// each pass reads paramList[i..i+3] and i ends on the next group. The loop stops only at
		// rop "then" or "?". The final line is added after the loop so that callers can append
		// their jump to it.
		for(int i=0;;i++){
			buf = buf + toASMParam(node,i++) + " ";
			buf = buf + toASMParam(node,i++) + " ";
			buf = buf + toASMParam(node,i++) + " ";
			buf = buf + toASMParam(node,i);
			if(node.getElement().paramList[i] == "rop:then" || node.getElement().paramList[i] == "rop:?") break;
			list.Add(buf);
			buf = "contif ";
		}
		list.Add(buf);
		return list.ToArray();
	}
	
	/// <summary>
	/// Builds "dev_cc &lt;width&gt; 200 &lt;address&gt;" for a controller item. The width is w on
	/// 1.0; otherwise it is b, w or dw for item length 1, 2 or anything else. Returns null when the
	/// item is not in the controller map, and toASMParam then adds Err_not_support_device.
	/// </summary>
	public static string setCMCtrlToASMParam(string itemidx) {
		string pre = "dev_cc ";
		HwMap.Item mapItem = HwProperty.FindControllerItem(itemidx);
		if (mapItem == null) return null;
		if (TSKCommon.PlatformVersion == "1.0") {
			pre += "w 200 " ;
		} else {
			int len = int.Parse(mapItem.length);
			if (len == 1) {
				pre += "b 200 ";
			} else if (len == 2) {
				pre += "w 200 ";
			} else {
				pre += "dw 200 ";
			}
		}
		return pre + mapItem.address;
	}

	/// <summary>
	/// Same form as setCMCtrlToASMParam. When the map item has a combolist, the address is offset
	/// by id times length: address 100, length 2, id 3 gives 106. On 1.0 the width is w, yet the
	/// offset still uses the item's own length.
	/// </summary>
	public static string setMotionCtrlToASMParam(string id, string itemidx) {
		string pre = "dev_cc ";
		HwMap.Item mapItem = HwProperty.FindControllerItem(itemidx);
		if (mapItem == null) return null;
		int len = int.Parse(mapItem.length);
		if (TSKCommon.PlatformVersion == "1.0") { 
			pre += "w 200 " ;
		} else if (len == 1 ) {
			pre += "b 200 ";
		} else if (len == 2) {
			pre += "w 200 ";
		} else {
			pre += "dw 200 ";
		}
		if (!string.IsNullOrEmpty(mapItem.combolist)) {
			int mid = int.Parse(id);
			int addr = int.Parse(mapItem.address) + mid * len;
			return pre + addr;
		} else {
			return pre + mapItem.address;
		}
	}

	/// <summary>
	/// Emits "dev_cc &lt;width&gt; &lt;id&gt; &lt;address&gt;" from the device map, with the given
	/// id in place of 200. The width depends only on the item length, whatever the platform
	/// version.
	/// </summary>
	public static string setDXLCtrlToASMParam(string type, string id, string itemidx) {
		string pre = "dev_cc ";
		HwMap.Item mapItem = HwProperty.FindDeviceItem(itemidx);		
		if (mapItem != null) {
			int len = int.Parse(mapItem.length);
			if (len == 1) {
				pre += "b ";
			} else if (len == 2) {
				pre += "w ";
			} else {
				pre += "dw ";
			}
		} else {
			return null;
		}
		return pre + id + " " + mapItem.address;
	}

	/// <summary>
	/// Same as setDXLCtrlToASMParam except for the rdev_cc prefix, which makeBinary encodes by
	/// adding 128 to the type byte.
	/// </summary>
	public static string setSmartCtrlToASMParam(string type, string id, string itemidx) {
		string pre = "rdev_cc ";
		HwMap.Item mapItem = HwProperty.FindDeviceItem(itemidx);		
		if (mapItem != null) {
			int len = int.Parse(mapItem.length);
			if (len == 1) {
				pre += "b ";
			} else if (len == 2) {
				pre += "w ";
			} else {
				pre += "dw ";
			}
		} else {
			return null;
		}
		return pre + id + " " + mapItem.address;
	}

	/// <summary>
	/// Same form as setSmartCtrlToASMParam: rdev_cc with the device id and the address from the
	/// device map.
	/// </summary>
	public static string setPlayerCtrlToASMParam(string type, string id, string itemidx) {
		string pre = "rdev_cc ";
		HwMap.Item mapItem = HwProperty.FindDeviceItem(itemidx);		
		if (mapItem != null) {
			int len = int.Parse(mapItem.length);
			if (len == 1) {
				pre += "b ";
			} else if (len == 2) {
				pre += "w ";
			} else {
				pre += "dw ";
			}
		} else {
			return null;
		}
		return pre + id + " " + mapItem.address;
	}
	
	/// <summary>
	/// Ports count from 1: the address moves by (port - 1) * len, downward when the item's increase
	/// field is "-". Address 50, len 2, port 3 gives 54, or 46 with "-". On 1.0, len is fixed at 1
	/// and the width is w.
	/// </summary>
	public static string setAuxCtrlToASMParam(string port, string itemidx) {
		string pre = "dev_cc ";
		int len = 1;
		HwMap.Item mapItem = HwProperty.FindControllerItem(itemidx);
		if (mapItem == null) return null;
		if (TSKCommon.PlatformVersion == "1.0") {
			len = 1;
			pre += "w 200 " ;
		} else {
			len = int.Parse(mapItem.length);
			if (len == 1) {
				pre += "b 200 ";
			} else if (len == 2) {
				pre += "w 200 ";
			} else {
				pre += "dw 200 ";
			}
		}
		int addr = int.Parse(mapItem.address);
		if (mapItem.increase == "-") {
			addr -= (int.Parse(port) - 1) * len;
		} else {
			addr += (int.Parse(port) - 1) * len;
		}
		return pre + addr;
	}
	
	/// <summary>
	/// Converts the parameter at paramIndex, a colon-separated string whose first field is its kind
	/// and whose second field is the operand category, into operand text that makeBinary parses.
	/// Range and support problems are added to errorList while a result is still returned; a null
	/// from a device helper is passed through as the result.
	/// </summary>
	private static string toASMParam(TreeNode node,int paramIndex){
		string result = string.Empty;
		string[] paramvalue = node.getElement().paramList[paramIndex].Split(':');
		
		if(paramvalue[0] == "param_var"){
			result = string.Format("{0} {1}","var",paramvalue[1]);
		}
		else if(paramvalue[0] == "aop" || paramvalue[0] == "lop" || paramvalue[0] == "rop"){
			result = paramvalue[1];
			// The % operator is reported as unsupported on 1.0 but is still emitted.
			if(TSKCommon.PlatformVersion == "1.0" && paramvalue[1] == "%"){
				addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_operator);
			}
		}
		else if(paramvalue[0] == "laddr_src" || paramvalue[0] == "laddr_dest"){
			// Label names carry the enclosing function's name, so the same label in two functions
			// gives two distinct names, e.g. "0label_main_loop". When the function name cannot be
			// determined, the result stays empty.
			try{
				result = "0" + "label_" + getFunctionName(node) + "_" + paramvalue[1] ;
			}
			catch(System.Exception){}
		}
		else if(paramvalue[0] == "faddr_src" || paramvalue[0] == "faddr_dest"){
			// Function labels have the form "0function_<name>", whatever function encloses the
			// line.
			result = "0function_" + paramvalue[1] ;
		}
		else if(paramvalue[0] == "param_src" || paramvalue[0] == "param_dest"){
			if(paramvalue[1] == "cm"){
				string _result = setCMCtrlToASMParam(paramvalue[2]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(paramvalue[1] == "motion"){
				string _result = setMotionCtrlToASMParam(paramvalue[2] , paramvalue[3]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(TSKCommon.IsDynamixelCategory(paramvalue[1])){
				string _result = setDXLCtrlToASMParam(paramvalue[1] , paramvalue[2] , paramvalue[3]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(paramvalue[1] == "smart"){
				string _result = setSmartCtrlToASMParam(paramvalue[1] , paramvalue[2] , paramvalue[3]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(paramvalue[1] == "player"){
				string _result = setPlayerCtrlToASMParam(paramvalue[1] , paramvalue[2] , paramvalue[3]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(paramvalue[1] == "cm_custom"){
				// A numeric cm_custom address becomes dev_cc, with range 0..255 on 1.0 and
				// 0..65535 otherwise; a variable address becomes dev_cv. On 1.0 the width is
				// forced to w; otherwise field 2 supplies it.
				if(TSKCommon.isNumber(paramvalue[3])){
					int id_or_addr = int.Parse(paramvalue[3]);
					if(TSKCommon.PlatformVersion == "1.0"){
						if(id_or_addr < 0 || id_or_addr > 255) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_id_addr_na); 
						result = "dev_cc w 200 " + paramvalue[3];
					}
					else{
						if(id_or_addr < 0 || id_or_addr > 65535) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_addr_na);
						result = "dev_cc " + paramvalue[2] + " 200 " + paramvalue[3];
					}
				}
				else{
					if(TSKCommon.PlatformVersion == "1.0"){
						 result = "dev_cv w 200 " + paramvalue[3];
					}
					else{
						 result = "dev_cv " + paramvalue[2] + " 200 " + paramvalue[3];
					}
				}
			}
			else if(paramvalue[1] == "custom" ||
			        paramvalue[1] == "rcustom" ||
			        paramvalue[1] == "pcustom"){
				// Field 3 is the id and field 4 the address; each may be a number or a variable
				// name, and the pair selects dev_cc, dev_vc, dev_cv or dev_vv, with the r prefix
				// for rcustom and pcustom. A numeric id must lie in 0..255; a numeric address in
				// 0..255 on 1.0 and 0..65535 otherwise.
				if(TSKCommon.isNumber(paramvalue[3]) && TSKCommon.isNumber(paramvalue[4])){
					int id = int.Parse(paramvalue[3]);
					if(id < 0 || id > 255) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_id_addr_na); 
					int addr = int.Parse(paramvalue[4]);
					if(TSKCommon.PlatformVersion == "1.0"){
						if(addr < 0 || addr > 255) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_id_addr_na); 
					}else{
						if(addr < 0 || addr > 65535) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_addr_na); 
					}
					result=paramvalue[1] == "custom" ? "dev_cc " : "rdev_cc ";
				}
				else if(!TSKCommon.isNumber(paramvalue[3]) && TSKCommon.isNumber(paramvalue[4])){
					int addr = int.Parse(paramvalue[4]);
					if(TSKCommon.PlatformVersion == "1.0"){
						if(addr < 0 || addr > 255) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_id_addr_na);
					}else{
						if(addr < 0 || addr > 65535) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_addr_na);
					}
					result=paramvalue[1] == "custom" ? "dev_vc " : "rdev_vc ";
				}
				else if(TSKCommon.isNumber(paramvalue[3]) && !TSKCommon.isNumber(paramvalue[4])){
					int id = int.Parse(paramvalue[3]);
					if(id < 0 || id > 255) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_id_addr_na);
					result=paramvalue[1] == "custom" ? "dev_cv " : "rdev_cv ";
				}
				else if(!TSKCommon.isNumber(paramvalue[3]) && !TSKCommon.isNumber(paramvalue[4])){
					result=paramvalue[1] == "custom" ? "dev_vv " : "rdev_vv ";
				}
				// On 1.0, width Datatypes[2] is replaced by Datatypes[1] before the fields are
				// appended.
				if(TSKCommon.PlatformVersion == "1.0" ) {
					if (paramvalue[2] == TSK.TYPE.Datatypes[2]) paramvalue[2] = TSK.TYPE.Datatypes[1];
				}
				result = result + paramvalue[2] +" "+ paramvalue[3] +" "+ paramvalue[4];
			}
			else if(paramvalue[1] == "aux"){
				string _result = setAuxCtrlToASMParam(paramvalue[2] , paramvalue[3]);
				if(_result == null) addError(node.getElement().virtualLineNumber , ErrorMessage.Err_not_support_device);
				result = _result;
			}
			else if(paramvalue[1] == "var"){
				result = string.Format("{0} {1}","var",paramvalue[2]);
			}
			else{
				if (TSKCommon.PlatformVersion == "1.0") {
					int num = int.Parse(paramvalue[2]);
					result = string.Format("{0} {1}" , "const" , (num & 0xFFFF));
				} else {
					long num = long.Parse(paramvalue[2]);
					result = string.Format("{0} {1}" , "const" , (num & 0xFFFFFFFF));
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// asmList is rebuilt from scratch; "#main" is the label that MakeASMList writes for the MAIN
	/// line.
	/// </summary>
	private static void makeASMList(TreeNode srcTree){
		//root does not have any child
		if(!srcTree.getRoot().hasChild()) return;
		
		asmList.Clear();
		asmList.Add("start");
		
		//assign start function
		asmList.Add("jump #main");//accept it cause it will be scanned.
		
		//Walk tree 1 time
		//transform to assembly
		srcTree.getRoot().walkTree(new MakeASMList());
		
		//terminate
		asmList.Add("code_end");
	}
	
	/// <summary>
	/// Makes two passes over asmList. The first computes the byte offset where each "label" line
	/// falls, using per-token sizes that must equal what the second pass writes, and collects
	/// tokens into deviceList, whose indices become variable numbers. The second pass writes the
	/// bytes; label lines produce none.
	/// </summary>
	private static void makeBinary(){
		Hashtable labelAddresses = new Hashtable();
		List<string> deviceList = new List<string>();
		string[] strarr = null;
		binList.Clear();
		int binaryCount = 0;
		
		for(int i=0;i<asmList.Count;i++){
			strarr = asmList[i].Split(' ');
			if(strarr[0] == "label"){
				// Labels take no bytes, so each maps to the offset of the next instruction.
				// Hashtable.Add throws on a repeated label name.
				labelAddresses.Add(strarr[1],System.Convert.ToString(binaryCount));
			}
			else{
				// Sizes kept in step with the second pass: jump and call take 4 bytes on 1.0 or 3
				// otherwise; dev_cc and dev_vc take 3 or 4; dev_cv and dev_vv take 3; var takes 3
				// or 2; const takes 3 or 5; every other token takes 1. The j increments skip
				// operand tokens that were already counted.
				for(int j=0;j<strarr.Length;j++){
					if(strarr[j] == "jump" || strarr[j] == "call"){
						j++;
						binaryCount += TSKCommon.PlatformVersion == "1.0" ? 4 : 3;
					}
					else if(strarr[j] == "dev_cc" || strarr[j] == "rdev_cc"){
						j += 3;
						binaryCount += TSKCommon.PlatformVersion == "1.0" ? 3 : 4;
					}
					else if(strarr[j] == "dev_cv" || strarr[j] == "rdev_cv"){
						binaryCount += 3;
						j += 3;
						// A name is added once, at its first appearance, so later lookups always
						// return the same index.
						if(deviceList.IndexOf(strarr[j]) == -1){
							deviceList.Add(strarr[j]);
						}
					}
					else if(strarr[j] == "dev_vc" || strarr[j] == "rdev_vc"){
						binaryCount += TSKCommon.PlatformVersion == "1.0" ? 3 : 4;
						j++;
						if(deviceList.IndexOf(strarr[j]) == -1){
							deviceList.Add(strarr[j]);
						}
						j += 2;
					}
					else if(strarr[j] == "dev_vv" || strarr[j] == "rdev_vv"){
						binaryCount += 3;
						j++;
						if(deviceList.IndexOf(strarr[j]) == -1){
							deviceList.Add(strarr[j]);
						}
						j += 2;
						if(deviceList.IndexOf(strarr[j]) == -1){
							deviceList.Add(strarr[j]);
						}
					}
					else if(strarr[j] == "var"){
						binaryCount += TSKCommon.PlatformVersion == "1.0" ? 3 : 2;
						j++;
						if(deviceList.IndexOf(strarr[j]) == -1){
							deviceList.Add(strarr[j]);
						}
					}
					else if(strarr[j] == "const"){
						binaryCount += TSKCommon.PlatformVersion == "1.0" ? 3 : 5;
						j++;
					}
					else{
						binaryCount++;
					}
				}
			}
		}
		variableSize = deviceList.Count;
		
		// Each token maps to a byte. Several tokens share a value (then, == and + are all 0x00),
		// so a byte's meaning comes from its position within the instruction.
		for(int i=0;i<asmList.Count;i++){
			strarr = asmList[i].Split(' ');
			if(strarr[0] == "label"){
				continue;
			}
			for(int j=0;j<strarr.Length;j++){
				if(strarr[j] == "start"){
					binList.Add(0x04);
				}
				else if(strarr[j] == "end"){
					binList.Add(0x05);
				}
				else if(strarr[j] == "return"){
					binList.Add(0x07);
				}
				else if(strarr[j] == "callback"){
					binList.Add(0x08);
				}
				else if(strarr[j] == "code_end"){
					binList.Add(0x09);
				}
				else if(strarr[j] == "callback_return"){
					binList.Add(0x0A);
				}
				else if(strarr[j] == "load"){
					binList.Add(0x02);
				}
				else if(strarr[j] == "compute"){
					binList.Add(0x03);
				}
				else if(strarr[j] == "if"){
					binList.Add(0x80);
				}
				else if(strarr[j] == "elseif"){
					binList.Add(0x81);
				}
				else if(strarr[j] == "else"){
					binList.Add(0x82);
				}
				else if(strarr[j] == "contif"){
					binList.Add(0x83);
				}
				else if(strarr[j] == "then"){
					binList.Add(0x00);
				}
				else if(strarr[j] == "&&"){
					binList.Add(0x01);
				}
				else if(strarr[j] == "||"){
					binList.Add(0x02);
				}
				else if(strarr[j] == "=="){
					binList.Add(0x00);
				}
				else if(strarr[j] == "!="){
					binList.Add(0x05);
				}
				else if(strarr[j] == ">"){
					binList.Add(0x01);
				}
				else if(strarr[j] == ">="){
					binList.Add(0x02);
				}
				else if(strarr[j] == "<"){
					binList.Add(0x03);
				}
				else if(strarr[j] == "<="){
					binList.Add(0x04);
				}
				else if(strarr[j] == "+"){
					binList.Add(0x00);
				}
				else if(strarr[j] == "-"){
					binList.Add(0x01);
				}
				else if(strarr[j] == "*"){
					binList.Add(0x02);
				}
				else if(strarr[j] == "/"){
					binList.Add(0x03);
				}
				else if(strarr[j] == "%"){
					binList.Add(0x04);
				}
				else if(strarr[j] == "&"){
					binList.Add(0x10);
				}
				else if(strarr[j] == "|"){
					binList.Add(0x11);
				}
				else if(strarr[j] == "jump"){
					// The target is the label offset from the first pass, written low byte first;
					// on 1.0 an extra 0x04 comes before it. A label missing from the table makes
					// int.Parse(null) throw, which is reported as Err_unknown and written as
					// address 0.
					int addr;
					binList.Add(0x01);
					if (TSKCommon.PlatformVersion == "1.0") {
						binList.Add(0x04);
					}
					try{
						addr = int.Parse((string)labelAddresses[strarr[++j]]);
					}catch(System.Exception){
						addError(0 , ErrorMessage.Err_unknown);
						addr = 0;
					}
					binList.Add((byte)(addr & 0xFF));
					binList.Add((byte)((addr & 0xFF00) >> 8));
				}
				else if(strarr[j] == "call"){
					int addr;
					binList.Add(0x06);
					if (TSKCommon.PlatformVersion == "1.0") {
						binList.Add(0x04);
					}
					try{
						addr = int.Parse((string)labelAddresses[strarr[++j]]);
					}catch(System.Exception){
						addError(0 , ErrorMessage.Err_unknown);
						addr = 0;
					}
					binList.Add((byte)(addr & 0xFF));
					binList.Add((byte)((addr & 0xFF00) >> 8));
				}
				else if(strarr[j] == "dev_cc" || strarr[j] == "rdev_cc"){
					// Type byte: the width contributes 0 for Datatypes[1], 16 for Datatypes[0] and
					// 32 otherwise; the r form adds 128, and the low bits give the operand form (0
					// cc, 1 cv, 2 vc, 3 vv). For example, rdev_vc with Datatypes[0] is 128 + 16 +
					// 2 = 146.
					if(strarr[++j] == TSK.TYPE.Datatypes[1]){
						binList.Add((byte)(strarr[j - 1] == "dev_cc" ? 0 : 128));
					}
					else if(strarr[j] == TSK.TYPE.Datatypes[0]){
						binList.Add((byte)(strarr[j - 1] == "dev_cc" ? 16 : 144));
					}
					else{
						binList.Add((byte)(strarr[j - 1] == "dev_cc" ? 32 : 160));
					}
					// An id token that byte.Parse rejects is written as 0xfe instead.
					try {
						binList.Add(byte.Parse(strarr[++j]));
					} catch(System.Exception) {
						binList.Add(0xfe);
					}
					// The address is one byte on 1.0; otherwise it is two bytes, low first, so 300
					// becomes 0x2C 0x01.
					if (TSKCommon.PlatformVersion == "1.0") {
						binList.Add(byte.Parse(strarr[++j]));
					} else {
						long addr = long.Parse(strarr[++j]);
						binList.Add((byte) (addr & 0xFF));
						binList.Add((byte) ((addr & 0xFF00 ) >> 8));
					}
				}
				else if(strarr[j] == "dev_cv" || strarr[j] == "rdev_cv"){
					if(strarr[++j] == TSK.TYPE.Datatypes[1]){
						binList.Add((byte)(strarr[j - 1] == "dev_cv" ? 1 : 129));
					}
					else if(strarr[j] == TSK.TYPE.Datatypes[0]){
						binList.Add((byte)(strarr[j - 1] == "dev_cv" ? 17 : 145));
					}
					else{
						binList.Add((byte)(strarr[j - 1] == "dev_cv" ? 33 : 161));
					}
					// dev_cv: a numeric id byte, then the variable address as its deviceList
					// index.
					binList.Add(byte.Parse(strarr[++j]));
					binList.Add((byte)deviceList.IndexOf(strarr[++j]));
				}
				else if(strarr[j] == "dev_vc" || strarr[j] == "rdev_vc"){
					if(strarr[++j] == TSK.TYPE.Datatypes[1]){
						binList.Add((byte)(strarr[j - 1] == "dev_vc" ? 2 : 130));
					}
					else if(strarr[j] == TSK.TYPE.Datatypes[0]){
						binList.Add((byte)(strarr[j - 1] == "dev_vc" ? 18 : 146));
					}
					else{
						binList.Add((byte)(strarr[j - 1] == "dev_vc" ? 34 : 162));
					}
					
					// dev_vc: the id is a deviceList index, followed by the numeric address.
					binList.Add((byte)deviceList.IndexOf(strarr[++j]));
					if (TSKCommon.PlatformVersion == "1.0") {
						binList.Add(byte.Parse(strarr[++j]));
					} else {
						long addr = long.Parse(strarr[++j]);
						binList.Add((byte) (addr & 0xFF));
						binList.Add((byte) ((addr & 0xFF00 ) >> 8));
					}
					
				}
				else if(strarr[j] == "dev_vv" || strarr[j] == "rdev_vv"){
					if(strarr[++j] == TSK.TYPE.Datatypes[1]){
						binList.Add((byte)(strarr[j - 1] == "dev_vv" ? 3 : 131));
					}
					else if(strarr[j] == TSK.TYPE.Datatypes[0]){
						binList.Add((byte)(strarr[j - 1] == "dev_vv" ? 19 : 147));
					}
					else{
						binList.Add((byte)(strarr[j - 1] == "dev_vv" ? 35 : 163));
					}
					
					binList.Add((byte)deviceList.IndexOf(strarr[++j]));
					binList.Add((byte)deviceList.IndexOf(strarr[++j]));
				}
				else if(strarr[j] == "var"){
					// Tag 0x05 followed by the deviceList index: two bytes on 1.0, one byte
					// otherwise.
					binList.Add(0x05);
					if (TSKCommon.PlatformVersion == "1.0"){
						int id = deviceList.IndexOf(strarr[++j]);
						binList.Add((byte)(id & 0xFF));
						binList.Add((byte)((id & 0xFF00) >> 8));
					}
					else {
						binList.Add((byte)deviceList.IndexOf(strarr[++j]));
					}
				}
				else if(strarr[j] == "const"){
					// Tag 0x04 followed by the value, low byte first: 2 bytes on 1.0 and 4
					// otherwise, so 16909060 becomes 04 03 02 01.
					binList.Add(0x04);
					if (TSKCommon.PlatformVersion == "1.0"){
						int value = int.Parse(strarr[++j]);
						binList.Add((byte)(value & 0xFF));
						binList.Add((byte)((value & 0xFF00) >> 8));
					} else {
						int value;
						long lvalue = long.Parse(strarr[++j]);
						value = (int) (lvalue & 0xFFFF);
						binList.Add((byte)(value & 0xFF));
						binList.Add((byte)((value & 0xFF00) >> 8));
						value = (int) (( lvalue & 0xFFFF0000) >> 16);
						binList.Add((byte)(value & 0xFF));
						binList.Add((byte)((value & 0xFF00) >> 8));
					}
				}
			}
		}
		
		// On Windows the image is also written to temp.bin under the application root.
		if(PlatformPluginsManager.IsWindows){
			File.WriteAllBytes(RPlusPath.AppRoot + "/temp.bin", binList.ToArray());
		}
	}
	
	/// <summary>
	/// First walk. Runs structural checks on each node and registers functions and labels in
	/// funcList and labelTable. Checks only add errors and the handler returns 0; most exceptions
	/// from absent children, parents or parameters are caught without adding an error.
	/// </summary>
	private class CheckBasicRule1 : TreeNodeCallback{
		public int handleTreeNode(TreeNode node){
			Element e = node.getElement();
			Element subline = new Element();
			
			//if not define parameter(option ?)
			if(e.toString().IndexOf("?") >= 0){
				addError(e.virtualLineNumber ,ErrorMessage.Err_not_def_param);
			}
			
			//must have subline (check begin)
			if(TSKCommand.mustHaveBlock(e.command)){
				// A missing first child is reported one line below the command, and subline keeps
				// its default Element for the BEGIN test that follows.
				try{subline = node.getFirstChild().getElement();}
				catch (System.Exception){addError(e.virtualLineNumber + 1, ErrorMessage.Err_no_subline);}
				if(subline.command != TSKCommand.COMMAND.BEGIN){addError(subline.virtualLineNumber ,ErrorMessage.Err_no_begin);}
			}
			
			//can have suvline
			if(TSKCommand.canHaveBlock(e.command)){
				// For an optional block whose body is a single line rather than BEGIN, that line
				// may not itself take a block or be a label.
				try{subline = node.getFirstChild().getElement();}
				catch (System.Exception){addError(e.virtualLineNumber + 1, ErrorMessage.Err_no_subline);}
				if(subline.command != TSKCommand.COMMAND.BEGIN){
					if(TSKCommand.canHaveBlock(subline.command)
					|| TSKCommand.mustHaveBlock(subline.command)
					|| subline.command == TSKCommand.COMMAND.LABEL){
						addError(subline.virtualLineNumber ,ErrorMessage.Err_must_within_block);
					}
				}
			}
			
			//main function
			if(e.command == TSKCommand.COMMAND.MAIN){
				// Only the first declaration of a name is registered. A level above 1 means the
				// declaration is nested inside another node.
				if(funcList.Contains(TSKCommand.getCommandString(e.command))){
					addError(e.virtualLineNumber ,ErrorMessage.Err_main_duplicate);
				}
				else{
					funcList.Add(TSKCommand.getCommandString(e.command));
					labelTable.Add(TSKCommand.getCommandString(e.command),new List<string>());
				}
				if(node.getLevel() > 1) {addError(e.virtualLineNumber ,ErrorMessage.Err_main_within_block);}
			}
			
			//callback function
			else if(e.command == TSKCommand.COMMAND.CALLBACK){
				if(funcList.Contains(TSKCommand.getCommandString(e.command))){
					addError(e.virtualLineNumber ,ErrorMessage.Err_callback_duplicate);
				}
				else{
					funcList.Add(TSKCommand.getCommandString(e.command));
					labelTable.Add(TSKCommand.getCommandString(e.command),new List<string>());
				}
				if(node.getLevel() > 1) {addError(e.virtualLineNumber ,ErrorMessage.Err_callback_within_block);}
			}

			//general function
			else if(e.command == TSKCommand.COMMAND.FUNCTION){
				string functionName = e.paramList[0].Split(':')[1];
				if(funcList.Contains(functionName)){
					addError(e.virtualLineNumber ,ErrorMessage.Err_function_duplicate);
				}
				else{
					funcList.Add(functionName);
					labelTable.Add(functionName,new List<string>());
				}
				if(node.getLevel() > 1) {addError(e.virtualLineNumber ,ErrorMessage.Err_function_within_block);}
			}

			//begin
			else if(e.command == TSKCommand.COMMAND.BEGIN){
				// BEGIN is valid only under a command that can or must have a block, and that
				// command's last child must then be END.
				Element parent = node.getParent().getElement();
				if(!TSKCommand.canHaveBlock(parent.command) && !TSKCommand.mustHaveBlock(parent.command)){
					addError(node.getElement().virtualLineNumber, ErrorMessage.Err_no_block_command);
				}else{
					try{
						if(node.getParent().getLastChild().getElement().command != TSKCommand.COMMAND.END){
							addError(e.virtualLineNumber ,ErrorMessage.Err_start_end_pair);
						}
					}catch (System.Exception){}
				}
			}

			//end
			else if(e.command == TSKCommand.COMMAND.END && e.realLineNumber != -1){
				try{
					if(node.getParent().getFirstChild().getElement().command != TSKCommand.COMMAND.BEGIN){
						addError(e.virtualLineNumber ,ErrorMessage.Err_start_end_pair);
					}
				}catch (System.Exception){}
			}
			
			else{
				//must be in block
				if(node.getLevel() == 1){
					addError(e.virtualLineNumber ,ErrorMessage.Err_must_be_in_block);
				}
				
				//return
				if(e.command == TSKCommand.COMMAND.RETURN){
					try{
						if(node.getTop().getElement().command == TSKCommand.COMMAND.MAIN){
							addError(e.virtualLineNumber ,ErrorMessage.Err_main_return);
						}
					}catch (Exception){}
				}
				
				//label
				else if(e.command == TSKCommand.COMMAND.LABEL){
					// Labels are registered under the function that contains them. A name repeated
					// within one function is an error, while other functions may reuse it.
					try{
						Element parent = node.getTop().getElement();
						if(parent.command == TSKCommand.COMMAND.FUNCTION){
							if(labelTable[parent.paramList[0].Split(':')[1]].Contains(e.paramList[0].Split(':')[1])){
								addError(e.virtualLineNumber ,ErrorMessage.Err_label_duplicate);
							}
							else{
								labelTable[parent.paramList[0].Split(':')[1]].Add(e.paramList[0].Split(':')[1]);
							}
						}
						else if(parent.command == TSKCommand.COMMAND.MAIN || parent.command == TSKCommand.COMMAND.CALLBACK){
							if(labelTable[TSKCommand.getCommandString(parent.command)].Contains(e.paramList[0].Split(':')[1])){
								addError(e.virtualLineNumber ,ErrorMessage.Err_label_duplicate);
							}
							else{
								labelTable[TSKCommand.getCommandString(parent.command)].Add(e.paramList[0].Split(':')[1]);
							}
						}
					}catch(Exception){}
				}
				
				//call
				else if(e.command == TSKCommand.COMMAND.CALL){
					// Only a direct call of the enclosing function by its own name is detected as
					// recursion.
					try{
						if(e.paramList[0].Split(':')[1] == node.getTop().getElement().paramList[0].Split(':')[1]){
							addError(e.virtualLineNumber ,ErrorMessage.Err_recursion);
						}
					}catch(System.Exception){}
				}
				
				//break
				else if(e.command == TSKCommand.COMMAND.BREAK){
					// Searches the ancestors above level 1 for a WHILE_1_, WHILE or FOR; a BREAK
					// with none of these is an error.
					TreeNode p = node.getParent();
					bool isloop = false;
					while(p.getLevel() > 1){
						if(p.getElement().command == TSKCommand.COMMAND.WHILE_1_
						|| p.getElement().command == TSKCommand.COMMAND.WHILE
						|| p.getElement().command == TSKCommand.COMMAND.FOR
						){
							isloop = true;
							break;
						}
						p = p.getParent();
					}
					if(!isloop){
						addError(e.virtualLineNumber ,ErrorMessage.Err_no_loop);
					}
				}
				
				//if  elseif  else  while(true)  while  for
				else if(e.command == TSKCommand.COMMAND.IF
				     || e.command == TSKCommand.COMMAND.ELSEIF
				     || e.command == TSKCommand.COMMAND.ELSE
				     || e.command == TSKCommand.COMMAND.WHILE_1_
				     || e.command == TSKCommand.COMMAND.WHILE
				     || e.command == TSKCommand.COMMAND.FOR
				     ){
					// A trailing child numbered -1 does not count as a body line. A body that is
					// empty or holds only END, or holds only a single label, is rejected.
					int numOfChildren = node.sizeOfChildren();
					try{
						if( numOfChildren > 0 && 
						    node.getLastChild().getElement().realLineNumber == -1){
							numOfChildren--;
						}
					}catch(System.Exception){}
					if(numOfChildren == 0
					|| (numOfChildren == 1 && node.getChildAt(0).getElement().command == TSKCommand.COMMAND.END)){
						addError(e.virtualLineNumber , ErrorMessage.Err_need_subline);
					}
					if(numOfChildren == 1 && node.getChildAt(0).getElement().command == TSKCommand.COMMAND.LABEL){
						addError(e.virtualLineNumber , ErrorMessage.Err_subline_only_label);
					}
					// ELSEIF and ELSE must follow an IF, possibly through a run of ELSEIF
					// siblings; any other preceding sibling ends the search with an error.
					if(e.command == TSKCommand.COMMAND.ELSEIF || e.command == TSKCommand.COMMAND.ELSE){
						TreeNode prev;
						try{prev = node.getPrev();}catch(System.Exception){prev = new TreeNode(new Element());}
						bool isif = false;
						while(prev != null){
							if(prev.getElement().command == TSKCommand.COMMAND.IF){isif = true;break;}
							else if(prev.getElement().command != TSKCommand.COMMAND.ELSEIF){break;}
							try{prev = prev.getPrev();}catch(System.Exception){prev = null;}
						}
						if(!isif){
							addError(e.virtualLineNumber , ErrorMessage.Err_wrong_usage_else);
						}
					}
				}
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Second walk, run once all labels and functions are known, so forward jumps and calls
	/// resolve. JUMP must name a label of its own function and CALL a registered function. The last
	/// CALLBACK visited is kept in callbackTree.
	/// </summary>
	private class CheckBasicRule2 : TreeNodeCallback{
		public int handleTreeNode(TreeNode node){
			Element e = node.getElement();

			//if jump to not existing lable
			if(e.command == TSKCommand.COMMAND.JUMP){
				Element parent;
				try{parent = node.getTop().getElement();}catch(System.Exception){parent = new Element();}
				if(parent.command == TSKCommand.COMMAND.FUNCTION){
					if(!labelTable[parent.paramList[0].Split(':')[1]].Contains(e.paramList[0].Split(':')[1])){
						addError(e.virtualLineNumber, ErrorMessage.Err_label_not_found);
					}
				}
				else if(parent.command == TSKCommand.COMMAND.MAIN || parent.command == TSKCommand.COMMAND.CALLBACK){
					if(!labelTable[TSKCommand.getCommandString(parent.command)].Contains(e.paramList[0].Split(':')[1])){
						addError(e.virtualLineNumber, ErrorMessage.Err_label_not_found);
					}
				}
			}
			
			//if calling not existing function
			else if(e.command == TSKCommand.COMMAND.CALL && !funcList.Contains(e.paramList[0].Split(':')[1])){
				addError(e.virtualLineNumber, ErrorMessage.Err_func_not_found);
			}
			
			//get callback tree
			if(e.command == TSKCommand.COMMAND.CALLBACK){callbackTree = node;}
			
			return 0;
		}
	}
	
	/// <summary>
	/// Walks only the callback subtree. It rejects commands that loop, wait, jump, call or leave,
	/// and adds each line's encoded size to callbackSize, using fixed sizes on 1.0 and
	/// getParamLength otherwise.
	/// </summary>
	private class CheckBasicRule3 : TreeNodeCallback{
		public int handleTreeNode(TreeNode node){
			Element e = node.getElement();
			if(e.command == TSKCommand.COMMAND.WHILE_1_
			|| e.command == TSKCommand.COMMAND.WHILE
			|| e.command == TSKCommand.COMMAND.WAIT
			|| e.command == TSKCommand.COMMAND.FOR
			|| e.command == TSKCommand.COMMAND.LABEL
			|| e.command == TSKCommand.COMMAND.JUMP
			|| e.command == TSKCommand.COMMAND.CALL
			|| e.command == TSKCommand.COMMAND.BREAK
			|| e.command == TSKCommand.COMMAND.RETURN
			|| e.command == TSKCommand.COMMAND.EXIT
			){
				addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_command);
			}
			else if(e.command == TSKCommand.COMMAND.IF || e.command == TSKCommand.COMMAND.ELSEIF){
				// One byte for the opcode, then for each group of four parameters the left
				// operand, comparison byte, right operand and joining byte; var a > const 1 then
				// adds 1 + 2 + 1 + 5 + 1 = 10.
				callbackSize++;
				for(int i=0;i<e.paramList.Count;i+=4){
					if (TSKCommon.PlatformVersion == "1.0") {
						callbackSize += 8;
					} else {
						callbackSize += getParamLength(e.paramList[i]) + 1 + getParamLength(e.paramList[i+2]) + 1;
					}
					if(!checkCallbackParam(e.paramList[i])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
					if(!checkCallbackParam(e.paramList[i+2])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
				}
			}
			else if(e.command == TSKCommand.COMMAND.LOAD){
				if (TSKCommon.PlatformVersion == "1.0") {
					callbackSize += 7;
				} else {
					// Opcode byte plus the destination and source operands.
					callbackSize += 1 + getParamLength(e.paramList[0]) + getParamLength(e.paramList[1]);
				}
				if(!checkCallbackParam(e.paramList[0])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
				if(!checkCallbackParam(e.paramList[1])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
			}
			else if(e.command == TSKCommand.COMMAND.COMPUTE){
				if (TSKCommon.PlatformVersion == "1.0") {
					callbackSize += 11;
				} else {
					// Opcode, destination, first source, operator byte and second source.
					callbackSize += 1 + getParamLength(e.paramList[0]) + getParamLength(e.paramList[1]) + 1 + getParamLength(e.paramList[3]);
				}
				if(!checkCallbackParam(e.paramList[0])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
				if(!checkCallbackParam(e.paramList[1])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
				if(!checkCallbackParam(e.paramList[3])){addError(e.virtualLineNumber, ErrorMessage.Err_callback_unable_device);}
			}
			else{
				// Any other line except BEGIN and the CALLBACK line itself counts as one byte.
				if(e.command != TSKCommand.COMMAND.BEGIN && e.command != TSKCommand.COMMAND.CALLBACK){
					callbackSize ++;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// A Dynamixel-category or custom operand may be read inside the callback, which increments
		/// callbackReadCount, but it may not be written: as a destination it returns false.
		/// </summary>
		private bool checkCallbackParam(string param){
			string[] theValue = param.Split(':');
			if(theValue[0] == "param_dest"){
				if(TSKCommon.IsDynamixelCategory(theValue[1])
				    || theValue[1] == "custom"){return false;}
			}
			else if(theValue[0] == "param_src"){
				if(TSKCommon.IsDynamixelCategory(theValue[1])
				    || theValue[1] == "custom"){callbackReadCount++;}
			}
			return true;
		}
	}
	
	/// <summary>
	/// Emits assembly for each visited node. Control flow uses labels built from realLineNumber
	/// plus a suffix (start_block, end_block, condition_loop, start_loop, end_loop), so END
	/// handling can rebuild the same names from its parent element.
	/// </summary>
	private class MakeASMList : TreeNodeCallback{
		public int handleTreeNode(TreeNode node){
			Element e = node.getElement();
			
			// A node marked by an IF is the first one after that IF's chain; the end_block label
			// the chain jumps to is emitted before the node's own code, and the mark is cleared.
			if(node.getChecked()){
				node.setChecked(false);
				asmList.Add("label " + e.realLineNumber + "end_block");
			}
			
			if(e.lineState != TSKCommand.LINESTATE.ENABLE 
			|| e.command == TSKCommand.COMMAND.COMMENT){return 0;}
			
			if(e.command == TSKCommand.COMMAND.MAIN){
				asmList.Add("label " + "#main");
			}
			
			else if(e.command == TSKCommand.COMMAND.EXIT){
				asmList.Add("end");
			}
			
			else if(e.command == TSKCommand.COMMAND.CALLBACK
			|| e.command == TSKCommand.COMMAND.RETURN){
				asmList.Add(TSKCommand.getCommandString(e.command));
			}
			
			else if(e.command == TSKCommand.COMMAND.FUNCTION
			|| e.command == TSKCommand.COMMAND.LABEL){
				asmList.Add("label " + toASMParam(node,0));
			}
			
			else if(e.command == TSKCommand.COMMAND.LOAD){
				asmList.Add("load " + toASMParam(node,0) + " " + toASMParam(node,1));
			}
			
			else if(e.command == TSKCommand.COMMAND.COMPUTE){
				asmList.Add("compute " + toASMParam(node,0) + " " + toASMParam(node,1) + " " + toASMParam(node,2) + " " + toASMParam(node,3));
			}
			
			else if(e.command == TSKCommand.COMMAND.JUMP
				 || e.command == TSKCommand.COMMAND.CALL){
				asmList.Add(TSKCommand.getCommandString(e.command) + " " + toASMParam(node,0));
			}
			
			else if(e.command == TSKCommand.COMMAND.WHILE_1_){
				asmList.Add("label " + e.realLineNumber + "start_loop");
			}
			
			else if(e.command == TSKCommand.COMMAND.WHILE){
				// A WHILE numbered 7 gives: label 7condition_loop, then the condition ending in
				// jump 7start_loop, then jump 7end_loop and label 7start_loop. The END of its body
				// adds jump 7condition_loop and label 7end_loop.
				asmList.Add("label " + e.realLineNumber + "condition_loop");
				string[] condition = toASMCondition(node);
				condition[condition.Length-1] += " jump " + e.realLineNumber + "start_loop"; 
				for(int i=0;i<condition.Length;i++){
					asmList.Add(condition[i]);
				}
				asmList.Add("jump" + " " + e.realLineNumber + "end_loop");
				asmList.Add("label " + e.realLineNumber + "start_loop");
			}
			
			else if(e.command == TSKCommand.COMMAND.WAIT){
				// The condition jumps back to its own label, so execution stays here while the
				// condition holds and continues once it is false.
				asmList.Add("label " + e.realLineNumber + "condition_loop");
				string[] condition = toASMCondition(node);
				condition[condition.Length-1] += " jump " + e.realLineNumber + "condition_loop"; 
				for(int i=0;i<condition.Length;i++){
					asmList.Add(condition[i]);
				}
			}

			else if(e.command == TSKCommand.COMMAND.FOR){
				// Parameter 0 is the counter, 1 the start value and 2 the bound, tested with <=,
				// so the bound is inclusive: from 1 to 3 runs the body three times. The END adds
				// the increment by const 1.
				asmList.Add("load " + toASMParam(node,0) + " " + toASMParam(node,1));
				asmList.Add("label " + e.realLineNumber + "condition_loop");
				asmList.Add("if " + toASMParam(node,0) + " <= " + toASMParam(node,2) + " then jump " + e.realLineNumber + "start_loop");
				asmList.Add("jump" + " " + e.realLineNumber + "end_loop");
				asmList.Add("label " + e.realLineNumber + "start_loop");
			}
			
			else if(e.command == TSKCommand.COMMAND.BREAK){
				// Jumps to end_loop of the nearest enclosing loop. If the walk reaches the root
				// without finding one, the outermost non-root ancestor's number is used; the first
				// walk already reports that case.
				TreeNode p = node.getParent();
				while(p.getElement().command != TSKCommand.COMMAND.WHILE_1_
				   && p.getElement().command != TSKCommand.COMMAND.WHILE
				   && p.getElement().command != TSKCommand.COMMAND.FOR){
					if(!p.getParent().isRoot()){
						p = p.getParent();
					}else{
						break;
					}
				}
				asmList.Add("jump " + p.getElement().realLineNumber + "end_loop");
			}
			
			else if(e.command == TSKCommand.COMMAND.IF){
				// The whole chain is decided here. IF and each following ELSEIF add conditions
				// that jump to their own start_block, and ELSE adds an unconditional else jump. If
				// nothing matches, control jumps to end_block of the node reached after the chain,
				// which is marked so that its label is emitted when the walk gets there.
				string[] condition = toASMCondition(node);
				condition[condition.Length-1] += " jump " + e.realLineNumber + "start_block";
				for(int i = 0 ; i < condition.Length ; i++){
					asmList.Add(condition[i]);
				}
				TreeNode next = node;
				while(next.hasNext()){
					try{next = next.getNext();}catch(Exception){}
					if(next.getElement().command == TSKCommand.COMMAND.ELSEIF){
						condition = toASMCondition(next);
						condition[condition.Length-1] += " jump " + next.getElement().realLineNumber + "start_block";
						for(int i = 0 ; i < condition.Length ; i++){
							asmList.Add(condition[i]);
						}
					}
					else if(next.getElement().command == TSKCommand.COMMAND.ELSE){
						asmList.Add("else jump " + next.getElement().realLineNumber + "start_block");
					}
					else {
						next.setChecked(true);
						break;
					}
				}
				asmList.Add("jump " + next.getElement().realLineNumber + "end_block");
				asmList.Add("label " + e.realLineNumber + "start_block");
			}
			
			else if(e.command == TSKCommand.COMMAND.ELSEIF
			     || e.command == TSKCommand.COMMAND.ELSE){
				// The chain's conditions were already emitted at the IF, so only the entry label
				// is needed here.
				asmList.Add("label " + e.realLineNumber + "start_block");
			}
			
			else if(e.command == TSKCommand.COMMAND.END){
				// What END emits depends on the command that owns the block.
				Element topelement = node.getParent().getElement();
				if(topelement.command == TSKCommand.COMMAND.MAIN){
					if(TSKCommon.Platform == "CM-100"){//program infinitly on cm-100
						asmList.Add("label " + "#cm100");
						asmList.Add("jump " + "#cm100");//jump my self loop
					}
					asmList.Add("end");
				}
				else if(topelement.command == TSKCommand.COMMAND.CALLBACK){
					asmList.Add("callback_return");
				}
				else if(topelement.command == TSKCommand.COMMAND.FUNCTION){
					asmList.Add("return");
				}
				else if(topelement.command == TSKCommand.COMMAND.WHILE){
					asmList.Add("jump" + " " + topelement.realLineNumber + "condition_loop");
					asmList.Add("label " + topelement.realLineNumber + "end_loop");
				}
				else if(topelement.command == TSKCommand.COMMAND.WHILE_1_){
					asmList.Add("jump" + " " + topelement.realLineNumber + "start_loop");
					asmList.Add("label " + topelement.realLineNumber + "end_loop");
				}
				else if(topelement.command == TSKCommand.COMMAND.FOR){
					// Increments the counter: compute var = var + const 1.
					asmList.Add("compute " + toASMParam(node.getParent(),0) + " " + toASMParam(node.getParent(),0) + " + const 1");
					asmList.Add("jump " + topelement.realLineNumber + "condition_loop");
					asmList.Add("label " + topelement.realLineNumber + "end_loop");
				}
				else if(topelement.command == TSKCommand.COMMAND.IF
				     || topelement.command == TSKCommand.COMMAND.ELSEIF
				     || topelement.command == TSKCommand.COMMAND.ELSE){
					// At the end of an if, elseif or else body, control skips the rest of the
					// chain by jumping to the same end_block label the IF computed.
					TreeNode next = node.getParent();
					while(next.hasNext()){
						try{next = next.getNext();}catch(Exception){}
						topelement = next.getElement();
						if(topelement.command != TSKCommand.COMMAND.ELSEIF
						&& topelement.command != TSKCommand.COMMAND.ELSE){break;}
					}
					asmList.Add("jump " + next.getElement().realLineNumber + "end_block");
				}
			}
			
			// When a node's parent is still marked and has no following sibling, the parent's
			// end_block label is emitted here and the mark is cleared.
			if(!node.getParent().hasNext() && node.getParent().getChecked()){
				node.getParent().setChecked(false);
				asmList.Add("label " + node.getParent().getElement().realLineNumber + "end_block");
			}
			
			return 0;
		}
	}
}
