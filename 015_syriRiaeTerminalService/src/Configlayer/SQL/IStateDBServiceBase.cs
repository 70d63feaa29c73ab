namespace syriRia.eTerminalService.Configlayer.SQL
{
    /// <summary>
    /// The state database (<see cref="StateDBService"/>) as a whole.
    /// </summary>
    public interface IStateDBServiceBase
    {
    }
}
