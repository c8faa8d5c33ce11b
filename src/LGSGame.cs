using SELSALIO.Models;

public class LGSGame
{
	public static LGMTable table;
}
