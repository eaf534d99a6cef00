public interface ISwitchable
{
}
