/// <summary>
/// Loads instructions from an asset and interprets them as a small jump-based program. Run starts
/// at index 0 and follows each instruction's two goto targets, which are absolute indices into
/// m_instructions. It stops on RETURN or when the index passes the end. CanBeRun decides from the
/// attached box's init state whether the script may run.
/// </summary>
public class Script
{
	public Box m_box;
	public Goal m_goal;
	public Instruction[] m_instructions;

	public Script()
	{
	}

	public void LoadContent(Asset asset)
	{
		int count = 0;
		// Each instruction record is read in this order: two short goto targets, a command byte,
		// two strings, then six short-counted string lists (scenes, objects, dialogs, players,
		// shaders, items); the read order must match the stored layout.
		int instructionCount = asset.ReadShort();
		m_instructions = new Instruction[instructionCount];
		for (int i = 0; i < instructionCount; i++)
		{
			m_instructions[i] = new Instruction();
			// Back-reference so each instruction can reach its owning script.
			m_instructions[i].m_script = this;
			m_instructions[i].m_firstGoto = asset.ReadShort();
			m_instructions[i].m_secondGoto = asset.ReadShort();
			m_instructions[i].m_command = (Instruction.COMMAND)asset.ReadByte();
			m_instructions[i].m_commandParam = asset.ReadString();
			m_instructions[i].m_function = asset.ReadString();
			count = asset.ReadShort();
			m_instructions[i].m_paramScenes = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramScenes[j] = asset.ReadString();
			}
			count = asset.ReadShort();
			m_instructions[i].m_paramObjects = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramObjects[j] = asset.ReadString();
			}
			count = asset.ReadShort();
			m_instructions[i].m_paramDialogs = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramDialogs[j] = asset.ReadString();
			}
			count = asset.ReadShort();
			m_instructions[i].m_paramPlayers = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramPlayers[j] = asset.ReadString();
			}
			count = asset.ReadShort();
			m_instructions[i].m_paramShaders = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramShaders[j] = asset.ReadString();
			}
			count = asset.ReadShort();
			m_instructions[i].m_paramItems = new string[count];
			for (int j = 0; j < count; j++)
			{
				m_instructions[i].m_paramItems[j] = asset.ReadString();
			}
		}
	}

	public int Run()
	{
		int index = 0;
		while (index < m_instructions.Length)
		{
			Instruction instruction = m_instructions[index];
			switch (instruction.m_command)
			{
			case Instruction.COMMAND.END:
			case Instruction.COMMAND.ELSE:
				// END and ELSE jump unconditionally through m_secondGoto, whereas GOTO uses
				// m_firstGoto.
				index = instruction.m_secondGoto;
				break;
			case Instruction.COMMAND.IF:
			case Instruction.COMMAND.ELSEIF:
				// A true result takes m_firstGoto, else m_secondGoto; the NOT variants below swap
				// them, so an IF with targets 3 and 7 whose condition is false goes to 7.
				index = instruction.Run() ? instruction.m_firstGoto : instruction.m_secondGoto;
				break;
			case Instruction.COMMAND.IFNOT:
			case Instruction.COMMAND.ELSEIFNOT:
				index = instruction.Run() ? instruction.m_secondGoto : instruction.m_firstGoto;
				break;
			case Instruction.COMMAND.GOTO:
				index = instruction.m_firstGoto;
				break;
			case Instruction.COMMAND.RETURN:
				// An empty parameter returns 0; otherwise int.Parse throws on non-numeric text.
				return (instruction.m_commandParam == string.Empty) ? 0 : int.Parse(instruction.m_commandParam);
			default:
				// Any other command runs only for its effect and moves on to the next index.
				instruction.Run();
				index++;
				break;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns false only when a box exists, its m_initSuccess is set and HasInitSuccessBox reports
	/// true.
	/// </summary>
	public bool CanBeRun()
	{
		if (m_box == null)
		{
			return true;
		}
		if (!m_box.m_initSuccess)
		{
			return true;
		}
		if (!m_box.HasInitSuccessBox())
		{
			return true;
		}
		return false;
	}
}
