namespace DriverApp.Services
{
    public interface IDatabaseTableIntialiser
    {
        void Initialise();
    }
}
