/*
 * Feeds task text to the compiler in memory and checks what it leaves in static state: assembly
 * lines in asmList, bytes in binList, messages in errorList, and the variable and callback sizes.
 * Compile writes the file header before the lines, makeSrcTree parses the text into TSKCommon, and
 * compile works from that parsed source. A later Compile call therefore replaces what an earlier
 * one produced, so one test can run several in a row. Error numbers are one-based positions among
 * the task's lines, or 0 when no line is named.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Xunit;

//Compiling a task as the check window does: the task file is read into TSKCommon, then TSKCompiler.compile()
public class TaskCompileTests
{
	/// <summary>
	/// Error expects English messages, so the language is set for each test, and HwProperty is
	/// initialized before anything is compiled.
	/// </summary>
	public TaskCompileTests()
	{
		Localization.Instance.InitializeData();
		Localization.Instance.ChangeLanguage("English");
		HwProperty.Initialize();
	}

	private static void Compile(string platform, string version, params string[] lines)
	{
		// The header lines come first, and the last task line also ends with a newline.
		string file = "version 4.00\ncm_version " + version + "\nplatform " + platform + "\n" + string.Join("\n", lines) + "\n";
		TSKCommon.makeSrcTree(new StringReader(file));
		TSKCompiler.compile();
	}

	private static string Error(int line, TSKCompiler.ErrorMessage message)
	{
		// Builds the compiler's form: the line number, two colons, then the message looked up by
		// the enum's name.
		return line + "::" + Localization.Instance.Get(message.ToString());
	}

	/// <summary>
	/// Uses each statement kind once: load, compute, an if chain, a jump to a label, both kinds of
	/// while, break, for, a call, a function and a callback.
	/// </summary>
	private static readonly string[] program = {
		"o main",
		"o begin",
		"o load param_dest:var:a param_src:dec_num:5",
		"o compute param_dest:var:b param_src:var:a aop:+ param_src:dec_num:1",
		"o if param_src:var:a lop:== param_src:dec_num:5 rop:then",
		"o begin",
		"o call faddr_dest:f",
		"o end",
		"o elseif param_src:var:a lop:> param_src:dec_num:1 rop:&& param_src:var:b lop:< param_src:dec_num:3 rop:then",
		"o load param_dest:var:a param_src:dec_num:0",
		"o else",
		"o begin",
		"o jump laddr_dest:here",
		"o end",
		"o label laddr_src:here",
		"o while param_src:var:a lop:< param_src:dec_num:10 rop:then",
		"o begin",
		"o compute param_dest:var:a param_src:var:a aop:+ param_src:dec_num:1",
		"o end",
		"o while(1)",
		"o begin",
		"o break",
		"o end",
		"o for param_var:i param_src:dec_num:1 param_src:dec_num:3",
		"o begin",
		"o load param_dest:var:b param_src:var:i",
		"o end",
		"o end",
		"o function faddr_src:f",
		"o begin",
		"o return",
		"o end",
		"o callback",
		"o begin",
		"o load param_dest:var:c param_src:dec_num:7",
		"o end",
	};

	[Fact]
	public void EveryStatementCompilesToItsAssembly()
	{
		Compile("OpenCM7.0", "2.0", program);

		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new[] {
			"start", "jump #main",
			"label #main",
			"load var a const 5",
			"compute var b var a + const 1",
			"if var a == const 5 then jump 5start_block",
			"elseif var a > const 1 &&", "contif var b < const 3 then jump 9start_block",
			"else jump 11start_block",
			"jump 15end_block",
			"label 5start_block",
			"call 0function_f",
			"jump 15end_block",
			"label 9start_block",
			"load var a const 0",
			"jump 15end_block",
			"label 11start_block",
			"jump 0label_main_here",
			"jump 15end_block",
			"label 15end_block",
			"label 0label_main_here",
			"label 16condition_loop",
			"if var a < const 10 then jump 16start_loop",
			"jump 16end_loop",
			"label 16start_loop",
			"compute var a var a + const 1",
			"jump 16condition_loop",
			"label 16end_loop",
			"label 20start_loop",
			"jump 20end_loop",
			"jump 20start_loop",
			"label 20end_loop",
			"load var i const 1",
			"label 24condition_loop",
			"if var i <= const 3 then jump 24start_loop",
			"jump 24end_loop",
			"label 24start_loop",
			"load var b var i",
			"compute var i var i + const 1",
			"jump 24condition_loop",
			"label 24end_loop",
			"end",
			"label 0function_f",
			"return",
			"return",
			"callback",
			"load var c const 7",
			"callback_return",
			"code_end",
		}, TSKCompiler.asmList);
		// The four variables are a, b, i and c.
		Assert.Equal(4, TSKCompiler.variableSize);
		Assert.Equal(10, TSKCompiler.callbackSize);
	}

	/// <summary>
	/// The two firmware tests compare how the constants 300 and -1 and the jump to label x are
	/// encoded.
	/// </summary>
	private static readonly string[] small = {
		"o main",
		"o begin",
		"o load param_dest:var:a param_src:dec_num:300",
		"o if param_src:var:a lop:>= param_src:dec_num:-1 rop:then",
		"o jump laddr_dest:x",
		"o label laddr_src:x",
		"o end",
	};

	[Fact]
	public void Firmware2BinaryHasTwoByteAddressesAndFourByteConstants()
	{
		Compile("OpenCM7.0", "2.0", small);

		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new byte[] {
			0x04,
			0x01, 0x04, 0x00,
			0x02, 0x05, 0x00, 0x04, 0x2C, 0x01, 0x00, 0x00,
			0x80, 0x05, 0x00, 0x02, 0x04, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x01, 0x1C, 0x00,
			0x01, 0x22, 0x00,
			0x01, 0x22, 0x00,
			0x01, 0x22, 0x00,
			0x05, 0x09,
		}, TSKCompiler.binList);
	}

	[Fact]
	public void Firmware1BinaryHasLongJumpsAndTwoByteConstants()
	{
		Compile("CM-530", "1.0", small);

		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new byte[] {
			0x04,
			0x01, 0x04, 0x05, 0x00,
			0x02, 0x05, 0x00, 0x00, 0x04, 0x2C, 0x01,
			0x80, 0x05, 0x00, 0x00, 0x02, 0x04, 0xFF, 0xFF, 0x00, 0x01, 0x04, 0x1D, 0x00,
			0x01, 0x04, 0x25, 0x00,
			0x01, 0x04, 0x25, 0x00,
			0x01, 0x04, 0x25, 0x00,
			0x05, 0x09,
		}, TSKCompiler.binList);
	}

	[Fact]
	public void DeviceItemsCompileToTheAddressesOfTheHardwareMap()
	{
		// Each device item turns into a dev_cc operand with b, w or dw and two numbers; Skip(3)
		// passes over start, jump and label.
		Compile("OpenCM7.0", "2.0", "o main", "o begin",
			"o load param_dest:cm:1005 param_src:cm:1001",
			"o load param_dest:motion:3:1103 param_src:aux:2:1202",
			"o load param_dest:motor3:1:2203 param_src:dec_num:2048",
			"o end");
		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new[] { "load dev_cc b 200 79 dev_cc b 200 26", "load dev_cc w 200 106 dev_cc w 200 362", "load dev_cc dw 1 116 const 2048" },
			TSKCompiler.asmList.Skip(3).Take(3));
		Assert.Equal(new byte[] { 0x02, 0x10, 0xC8, 0x4F, 0x00, 0x10, 0xC8, 0x1A, 0x00 }, TSKCompiler.binList.Skip(4).Take(9));

		// The same motion and aux items compile to other numbers on CM-530 with firmware 1.0.
		Compile("CM-530", "1.0", "o main", "o begin",
			"o load param_dest:motion:3:1103 param_src:aux:2:1202",
			"o load param_dest:motor:1:2003 param_src:var:a",
			"o end");
		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new[] { "load dev_cc w 200 103 dev_cc w 200 201", "load dev_cc w 1 30 var a" }, TSKCompiler.asmList.Skip(3).Take(2));
		Assert.Equal(new byte[] { 0x02, 0x00, 0xC8, 0x67, 0x00, 0xC8, 0xC9 }, TSKCompiler.binList.Skip(5).Take(7));
	}

	[Fact]
	public void APackedConstantWithAVariablePartIsComputedBeforeItsLine()
	{
		// The value 1,b,3,4 packs four parts into one number. The products 4 × 16777216, 3 × 65536
		// and b × 256 are ORed into ____smarttemp1, then the 1 is ORed in as it is. The load reads
		// the temporary, because b is only known at run time.
		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o load param_dest:var:a param_src:scrpos0_num:1,b,3,4", "o end");

		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new[] {
			"compute var ____smarttemp1 const 4 * const 16777216",
			"compute var ____smarttemp2 const 3 * const 65536",
			"compute var ____smarttemp1 var ____smarttemp1 | var ____smarttemp2",
			"compute var ____smarttemp2 var b * const 256",
			"compute var ____smarttemp1 var ____smarttemp1 | var ____smarttemp2",
			"compute var ____smarttemp1 var ____smarttemp1 | const 1",
			"load var a var ____smarttemp1",
		}, TSKCompiler.asmList.Skip(3).Take(7));

		Compile("OpenCM7.0", "2.0", "o main", "o begin",
			"o compute param_dest:var:a param_src:scrpos0_num:1,b,3,4 aop:+ param_src:scrpos0_num:5,6,7,c",
			"o while param_src:var:a lop:< param_src:scrpos0_num:1,b,3,4 rop:then", "o begin",
			"o if param_src:var:a lop:== param_src:dec_num:1 rop:then", "o begin", "o load param_dest:var:b param_src:dec_num:2", "o end",
			"o load param_dest:var:c param_src:dec_num:3", "o end",
			"o if param_src:var:a lop:== param_src:scrpos0_num:1,b,3,4 rop:then", "o load param_dest:var:b param_src:dec_num:2",
			"o elseif param_src:var:a lop:== param_src:scrpos0_num:5,6,7,c rop:then", "o load param_dest:var:b param_src:dec_num:4",
			"o end");
		List<string> asm = TSKCompiler.asmList;
		Assert.Empty(TSKCompiler.errorList);
		//two packed operands of a line, each computed into a variable of its own
		Assert.Equal(new[] { "compute var ____smarttemp6 var ____smarttemp6 | const 1", "compute var a var ____smarttemp6 + var ____smarttemp5" },
			asm.Skip(asm.IndexOf("compute var a var ____smarttemp6 + var ____smarttemp5") - 1).Take(2));
		Assert.Contains("compute var ____smarttemp5 var ____smarttemp5 | const 5", asm);
		//a loop computes its operand again at its own end, after the block inside it
		Assert.Equal(new[] { "load var c const 3", "compute var ____smarttemp4 const 4 * const 16777216" }, asm.Skip(asm.IndexOf("load var c const 3")).Take(2));
		//an if and its elseif compute their operands before the if; the statement of an if without begin is in its block
		Assert.Equal(new[] { "compute var ____smarttemp3 var ____smarttemp3 | const 1", "if var a == var ____smarttemp3 then jump 48start_block",
			"elseif var a == var ____smarttemp1 then jump 58start_block", "jump 68end_block", "label 48start_block", "load var b const 2",
			"compute var ____smarttemp3 const 4 * const 16777216" }, asm.Skip(asm.IndexOf("if var a == var ____smarttemp3 then jump 48start_block") - 1).Take(7));
	}

	[Fact]
	public void EachCompileRuleReportsItsError()
	{
		Compile("OpenCM7.0", "2.0", "o function faddr_src:f", "o begin", "o end");
		Assert.Contains(Error(0, TSKCompiler.ErrorMessage.Err_main_not_found), TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o exit");
		Assert.Contains(Error(0, TSKCompiler.ErrorMessage.Err_no_begin), TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o exit");
		Assert.Contains(Error(2, TSKCompiler.ErrorMessage.Err_start_end_pair), TSKCompiler.errorList);

		// The jump is the third line, so the error is numbered 3, and a missing label gives this
		// one error and no other.
		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o jump laddr_dest:nowhere", "o end");
		Assert.Equal(new[] { Error(3, TSKCompiler.ErrorMessage.Err_label_not_found) }, TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o call faddr_dest:g", "o end");
		Assert.Equal(new[] { Error(3, TSKCompiler.ErrorMessage.Err_func_not_found) }, TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o break", "o end");
		Assert.Equal(new[] { Error(3, TSKCompiler.ErrorMessage.Err_no_loop) }, TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o end", "o function faddr_src:f", "o begin", "o call faddr_dest:f", "o end");
		Assert.Equal(new[] { Error(6, TSKCompiler.ErrorMessage.Err_recursion) }, TSKCompiler.errorList);

		// A while inside the callback is refused on its own line, 6.
		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o end", "o callback", "o begin", "o while(1)", "o begin", "o end", "o end");
		Assert.Equal(new[] { Error(6, TSKCompiler.ErrorMessage.Err_callback_unable_command) }, TSKCompiler.errorList);

		Compile("OpenCM7.0", "2.0", "o main", "o begin", "o load param_dest:var:a param_src:?", "o end");
		Assert.Equal(new[] { Error(3, TSKCompiler.ErrorMessage.Err_not_def_param) }, TSKCompiler.errorList);
	}

	[Fact]
	public void OlderControllersRefuseWhatTheirFirmwareLacks()
	{
		// CM-530 with firmware 1.0 has no % operator.
		Compile("CM-530", "1.0", "o main", "o begin", "o compute param_dest:var:a param_src:var:a aop:% param_src:dec_num:2", "o end");
		Assert.Equal(new[] { Error(3, TSKCompiler.ErrorMessage.Err_not_support_operator) }, TSKCompiler.errorList);

		// CM-100 has no callback, and the error names the callback's line, 4.
		Compile("CM-100", "1.0", "o main", "o begin", "o end", "o callback", "o begin", "o end");
		Assert.Equal(new[] { Error(4, TSKCompiler.ErrorMessage.Err_not_support_command) }, TSKCompiler.errorList);

		Compile("CM-100", "1.0", "o main", "o begin", "o end");
		// A CM-100 main ends with label #cm100 and a jump back to it before end.
		Assert.Equal(new[] { "start", "jump #main", "label #main", "label #cm100", "jump #cm100", "end", "code_end" }, TSKCompiler.asmList);
	}

	[Fact]
	public void DisabledLinesAndCommentsAreNotCompiled()
	{
		// The disabled x line would fail with an undefined parameter if it were compiled; the //
		// line is a comment, and neither one leaves errors or assembly.
		Compile("OpenCM7.0", "2.0", "o main", "o begin", "x load param_dest:var:a param_src:?", "o // param_text:a note", "o end");

		Assert.Empty(TSKCompiler.errorList);
		Assert.Equal(new[] { "start", "jump #main", "label #main", "end", "code_end" }, TSKCompiler.asmList);
	}

	[Fact]
	public void ASourceWrittenInTheSaveFormatReadsBackTheSame()
	{
		// The two spaces inside the comment and a line holding only a space must both read back
		// unchanged through toString.
		string file = "version 4.00\ncm_version 2.0\nplatform OpenCM7.0\n" + string.Join("\n", program) + "\no // param_text:two  spaced words\n \n";
		TSKCommon.makeSrcTree(new StringReader(file));
		List<string> read = TSKCommon.srcList.Select(e => e.toString()).ToList();

		Assert.Equal("OpenCM7.0", TSKCommon.Platform);
		Assert.Equal("2.0", TSKCommon.PlatformVersion);
		Assert.Equal(program.Concat(new[] { "o // param_text:two  spaced words", " " }), read);
	}

	[Fact]
	public void AnOldTaskFileKeepsItsLinesWithoutTheChecksumBytes()
	{
		// The text starts with a byte-order mark, has no cm_version line, and ends its last line
		// with two extra characters.
		TSKCommon.makeSrcTree(new StringReader("\uFEFFversion 2.05\nplatform CM-100\no main\no begin\no end\u00A7\u0001"));

		// With no cm_version line, the version reads as 1.0.
		Assert.Equal("1.0", TSKCommon.PlatformVersion);
		// The two trailing characters are dropped from the last line.
		Assert.Equal(new[] { "o main", "o begin", "o end" }, TSKCommon.srcList.Select(e => e.toString()));
	}
}
