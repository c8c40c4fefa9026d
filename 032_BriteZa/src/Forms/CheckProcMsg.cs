/*
 * Holds the message that asks the user to close the listed programs before the uninstall can
 * finish, translated into fifteen languages and keyed by culture name, plus a "default" entry with
 * the English text.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BriteZa.Forms;

public static class CheckProcMsg {
	/// <summary>
	/// Keys use the default case-sensitive string comparer, so "en-us" would not match "en-US".
	/// Adding a key twice makes the initializer's Add throw ArgumentException when the class is
	/// first used.
	/// </summary>
	public static Dictionary<string, string> msg = new(){
		{	"zh-CN", "要完成卸载，必须关闭这些程序。"},
		{	"en-US", "To complete the uninstallation, these programs must be closed."},
		{	"zh-TW", "若要完成解除安裝，必須關閉這些程式。"},
		{	"cs-CZ", "Chcete-li dokončit odinstalaci, musí být tyto programy ukončeny."},
		{	"de-DE", "Um die Deinstallation abzuschließen, müssen diese Programme geschlossen werden."},
		{	"es-ES", "Para completar la desinstalación, es necesario cerrar estos programas."},
		{	"fr-FR", "Pour terminer la désinstallation, ces programmes doivent être fermés."},
		{	"hu-HU", "Az eltávolítás befejezéséhez ezeket a programokat be kell zárni."},
		{	"it-IT", "Per completare la disinstallazione, è necessario chiudere questi programmi."},
		{	"ja-JP", "アンインストールを完了するには、これらのプログラムを終了する必要があります。"},
		{	"ko-KR", "제거를 완료하려면 이러한 프로그램을 종료해야 합니다."},
		{	"pl-PL", "Aby ukończyć dezinstalację, należy zamknąć te programy."},
		{	"pt-BR", "Para concluir a desinstalação, é necessário fechar estes programas."},
		{	"ru-RU", "Чтобы завершить удаление, необходимо закрыть эти программы."},
		{	"tr-TR", "Kaldırma işlemini tamamlamak için bu programların kapatılması gerekir."},
		{	"default", "To complete the uninstallation, these programs must be closed."}
	};
}
