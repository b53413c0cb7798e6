namespace JaltaLio.DataAccess.Database
{
}
