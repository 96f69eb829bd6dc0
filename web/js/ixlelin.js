function ZZPost(e, a) {
  var f = document.frmGlobal;
  f.ZZEventStatus.value = e;
  f.ZZEventArgs.value = a || '';
  f.submit();
}
function llViewer(a, uid, fileUrl) {
  if (fileUrl) window.open('PrintableDocument.ashx?Txt_UID_CODE=' + uid + '&Txt_FileURL=' + fileUrl);
}
function ZZXWindow() {
  window.focus();
}
function RefreshData(code, kind, box) {
  var x = new XMLHttpRequest();
  x.open('GET', 'Lookup.ashx?code=' + code + '&kind=' + kind + '&key=' + encodeURIComponent(document.getElementsByName(box)[0].value));
  x.onload = function () { document.getElementById('dsc_' + box).innerHTML = x.status == 200 ? x.responseText : ''; };
  x.send();
}
function ZZLookup(code, box) {
  window.open('Lookup.ashx?code=' + code + '&box=' + box, 'lookup', 'width=400,height=400');
}
