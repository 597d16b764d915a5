/*
 * The mini game's data (JSON "MiniGame"): the client only reads it; its popup shows the rest.
 */
namespace QuabeTo.Models
{
    public class MiniGame
    {
    }
}
