/*
 * Four device variants, each kind offline or online, implicitly numbered 0 to 3 by declaration
 * order.
 */
namespace BackupDataConverter.Analyze
{
    public enum DigiTachoType
    {
        Offline07Mdu,                               //0
        Online07Mdu,                                //1
        OfflineMicro,                               //2
        OnlineMicro                                 //3
    };
}
