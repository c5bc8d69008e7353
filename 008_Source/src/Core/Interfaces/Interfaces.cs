namespace Core.Interfaces
{
}
