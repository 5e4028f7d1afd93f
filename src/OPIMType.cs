/*
 * Defines OPIMType, six members numbered 0 (MBox) through 5 (PkgInfo).
 */
namespace WLMConverterWizard
{
    public enum OPIMType { MBox, VCard, Text, Directory, Info, PkgInfo }

}
