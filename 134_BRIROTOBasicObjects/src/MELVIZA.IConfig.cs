namespace BRIROTO.BasicObjects
{
}
